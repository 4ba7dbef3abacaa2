// Stand-in for the networking library Mirror's synced collections: SyncList<T> and
// SyncDictionary<TKey, TValue>, fields of a NetworkBehaviour. The server changes them; a spawned
// object's changes are recorded and sent to the clients with the object's next state update; a
// client that spawns the object gets the whole content. Callback runs on the side that changes the
// collection and on every client that applies a received change (not for the initial content).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mirror
{
    public abstract class SyncObject
    {
        internal NetworkBehaviour owner;

        /// <summary>Changes are recorded while the owner is spawned on the server.</summary>
        internal bool IsRecording => owner != null && owner.isServer;

        /// <summary>A client's copy only takes what the server sends.</summary>
        internal bool IsClientCopy => owner != null && owner.isClient && !owner.isServer;

        internal abstract bool HasChanges { get; }
        internal abstract void ClearChanges();
        internal abstract void WriteAll(NetworkWriter writer);
        internal abstract void ReadAll(NetworkReader reader);
        internal abstract void WriteChanges(NetworkWriter writer);
        internal abstract void ReadChanges(NetworkReader reader);

        /// <summary>
        /// Every mutator calls this before it changes anything, so a client copy throws and keeps
        /// its content as it was. Mirror's own collections change the local content first and check
        /// ownership only when they record the operation, so there the client copy is already
        /// changed when the exception is thrown.
        /// </summary>
        protected void CheckWritable()
        {
            if (IsClientCopy)
                throw new InvalidOperationException("Synced collections can only be modified on the server");
        }
    }

    public class SyncList<T> : SyncObject, IList<T>, IReadOnlyList<T>
    {
        public enum Operation : byte { OP_ADD, OP_SET, OP_INSERT, OP_REMOVEAT, OP_CLEAR }

        public delegate void SyncListChanged(Operation op, int itemIndex, T oldItem, T newItem);

        /// <summary>(op, index, old item, new item); OP_CLEAR passes index 0 and default items.</summary>
        public event SyncListChanged Callback;

        private readonly List<T> objects = new List<T>();
        private readonly List<(Operation op, int index, T item)> changes = new List<(Operation, int, T)>();
        private readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

        public int Count => objects.Count;
        public bool IsReadOnly => false;

        private void Changed(Operation op, int index, T oldItem, T newItem)
        {
            if (IsRecording)
                changes.Add((op, index, newItem));
            Callback?.Invoke(op, index, oldItem, newItem);
        }

        public void Add(T item)
        {
            CheckWritable();
            objects.Add(item);
            Changed(Operation.OP_ADD, objects.Count - 1, default, item);
        }

        public void Clear()
        {
            CheckWritable();
            objects.Clear();
            Changed(Operation.OP_CLEAR, 0, default, default);
        }

        public void Insert(int index, T item)
        {
            CheckWritable();
            objects.Insert(index, item);
            Changed(Operation.OP_INSERT, index, default, item);
        }

        public void RemoveAt(int index)
        {
            CheckWritable();
            T old = objects[index];
            objects.RemoveAt(index);
            Changed(Operation.OP_REMOVEAT, index, old, default);
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public T this[int index]
        {
            get => objects[index];
            set
            {
                if (comparer.Equals(objects[index], value))
                    return;
                CheckWritable();
                T old = objects[index];
                objects[index] = value;
                Changed(Operation.OP_SET, index, old, value);
            }
        }

        public int IndexOf(T item) => objects.FindIndex(x => comparer.Equals(x, item));
        public int FindIndex(Predicate<T> match) => objects.FindIndex(match);
        public bool Contains(T item) => IndexOf(item) >= 0;
        public void CopyTo(T[] array, int index) => objects.CopyTo(array, index);
        public List<T>.Enumerator GetEnumerator() => objects.GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();

        internal override bool HasChanges => changes.Count > 0;
        internal override void ClearChanges() => changes.Clear();

        internal override void WriteAll(NetworkWriter writer)
        {
            writer.WriteInt(objects.Count);
            foreach (T item in objects)
                writer.Write(item);
        }

        internal override void ReadAll(NetworkReader reader)
        {
            objects.Clear();
            int count = reader.ReadInt();
            for (int i = 0; i < count; i++)
                objects.Add(reader.Read<T>());
        }

        internal override void WriteChanges(NetworkWriter writer)
        {
            writer.WriteInt(changes.Count);
            foreach ((Operation op, int index, T item) in changes)
            {
                writer.WriteByte((byte)op);
                if (op != Operation.OP_ADD && op != Operation.OP_CLEAR)
                    writer.WriteInt(index);
                if (op == Operation.OP_ADD || op == Operation.OP_INSERT || op == Operation.OP_SET)
                    writer.Write(item);
            }
        }

        internal override void ReadChanges(NetworkReader reader)
        {
            int count = reader.ReadInt();
            for (int i = 0; i < count; i++)
            {
                var op = (Operation)reader.ReadByte();
                int index = op != Operation.OP_ADD && op != Operation.OP_CLEAR ? reader.ReadInt() : 0;
                T item = op == Operation.OP_ADD || op == Operation.OP_INSERT || op == Operation.OP_SET ? reader.Read<T>() : default;
                T old = default;
                switch (op)
                {
                    case Operation.OP_ADD:
                        objects.Add(item);
                        index = objects.Count - 1;
                        break;
                    case Operation.OP_CLEAR:
                        objects.Clear();
                        break;
                    case Operation.OP_INSERT:
                        objects.Insert(index, item);
                        break;
                    case Operation.OP_REMOVEAT:
                        old = objects[index];
                        objects.RemoveAt(index);
                        break;
                    case Operation.OP_SET:
                        old = objects[index];
                        objects[index] = item;
                        break;
                }
                Callback?.Invoke(op, index, old, item);
            }
        }
    }

    public class SyncDictionary<TKey, TValue> : SyncObject, IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
    {
        public enum Operation : byte { OP_ADD, OP_CLEAR, OP_REMOVE, OP_SET }

        public delegate void SyncDictionaryChanged(Operation op, TKey key, TValue item);

        /// <summary>(op, key, item): the new item for add and set, the removed one for remove, defaults for clear.</summary>
        public event SyncDictionaryChanged Callback;

        private readonly Dictionary<TKey, TValue> objects = new Dictionary<TKey, TValue>();
        private readonly List<(Operation op, TKey key, TValue item)> changes = new List<(Operation, TKey, TValue)>();

        public int Count => objects.Count;
        public bool IsReadOnly => false;
        public ICollection<TKey> Keys => objects.Keys;
        public ICollection<TValue> Values => objects.Values;
        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => objects.Keys;
        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => objects.Values;

        private void Changed(Operation op, TKey key, TValue item)
        {
            if (IsRecording)
                changes.Add((op, key, item));
            Callback?.Invoke(op, key, item);
        }

        public TValue this[TKey key]
        {
            get => objects[key];
            set
            {
                CheckWritable();
                bool exists = objects.ContainsKey(key);
                objects[key] = value;
                Changed(exists ? Operation.OP_SET : Operation.OP_ADD, key, value);
            }
        }

        public void Add(TKey key, TValue value)
        {
            CheckWritable();
            objects.Add(key, value);
            Changed(Operation.OP_ADD, key, value);
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public bool Remove(TKey key)
        {
            CheckWritable();
            if (!objects.Remove(key, out TValue old))
                return false;
            Changed(Operation.OP_REMOVE, key, old);
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public void Clear()
        {
            CheckWritable();
            objects.Clear();
            Changed(Operation.OP_CLEAR, default, default);
        }

        public bool ContainsKey(TKey key) => objects.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => objects.TryGetValue(key, out value);
        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)objects).Contains(item);
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int index) => ((ICollection<KeyValuePair<TKey, TValue>>)objects).CopyTo(array, index);
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => objects.GetEnumerator();
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();

        internal override bool HasChanges => changes.Count > 0;
        internal override void ClearChanges() => changes.Clear();

        internal override void WriteAll(NetworkWriter writer)
        {
            writer.WriteInt(objects.Count);
            foreach (KeyValuePair<TKey, TValue> pair in objects)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
        }

        internal override void ReadAll(NetworkReader reader)
        {
            objects.Clear();
            int count = reader.ReadInt();
            for (int i = 0; i < count; i++)
            {
                TKey key = reader.Read<TKey>();
                objects[key] = reader.Read<TValue>();
            }
        }

        internal override void WriteChanges(NetworkWriter writer)
        {
            writer.WriteInt(changes.Count);
            foreach ((Operation op, TKey key, TValue item) in changes)
            {
                writer.WriteByte((byte)op);
                if (op == Operation.OP_CLEAR)
                    continue;
                writer.Write(key);
                if (op != Operation.OP_REMOVE)
                    writer.Write(item);
            }
        }

        internal override void ReadChanges(NetworkReader reader)
        {
            int count = reader.ReadInt();
            for (int i = 0; i < count; i++)
            {
                var op = (Operation)reader.ReadByte();
                TKey key = default;
                TValue item = default;
                if (op != Operation.OP_CLEAR)
                    key = reader.Read<TKey>();
                switch (op)
                {
                    case Operation.OP_ADD:
                    case Operation.OP_SET:
                        item = reader.Read<TValue>();
                        objects[key] = item;
                        break;
                    case Operation.OP_REMOVE:
                        objects.Remove(key, out item);
                        break;
                    case Operation.OP_CLEAR:
                        objects.Clear();
                        break;
                }
                Callback?.Invoke(op, key, item);
            }
        }
    }
}
