using System;
using System.Collections.Generic;
using VPC_Service_API.Model;

namespace RENDABEX.i4MEETING.Network.Wrapper
{
    /// <summary>
    /// Cuts a long message into pieces small enough for one network message each.
    /// </summary>
    public static class RENDABEXMessageWrapper
    {
        public const int PieceLength = 4000;

        /// <summary>
        /// The pieces of the message as MeetingInfoWrapper JSON, in order; null for no message.
        /// </summary>
        public static string[] SendWrappedMessage(string message)
        {
            if (message == null)
            {
                return null;
            }
            string id = Guid.NewGuid().ToString("N");
            int count = Math.Max(1, (message.Length + PieceLength - 1) / PieceLength);
            var pieces = new string[count];
            for (int i = 0; i < count; i++)
            {
                int start = i * PieceLength;
                var wrapper = new MeetingInfoWrapper
                {
                    Id = id,
                    Part = i,
                    Count = count,
                    Message = message.Substring(start, Math.Min(PieceLength, message.Length - start))
                };
                pieces[i] = wrapper.ToJson();
            }
            return pieces;
        }
    }

    /// <summary>
    /// Joins the pieces of wrapped messages as they arrive, in any order.
    /// </summary>
    public class WrappedMessageManager
    {
        private readonly Dictionary<string, string[]> pending = new Dictionary<string, string[]>();

        /// <summary>
        /// The whole message once its last piece has arrived, else "".
        /// </summary>
        public string AddMessage(MeetingInfoWrapper wrapper)
        {
            if (wrapper == null || wrapper.Id == null || wrapper.Count <= 0 || wrapper.Part < 0 || wrapper.Part >= wrapper.Count)
            {
                return "";
            }
            if (!pending.TryGetValue(wrapper.Id, out string[] parts) || parts.Length != wrapper.Count)
            {
                parts = new string[wrapper.Count];
                pending[wrapper.Id] = parts;
            }
            parts[wrapper.Part] = wrapper.Message ?? "";
            foreach (string part in parts)
            {
                if (part == null)
                {
                    return "";
                }
            }
            pending.Remove(wrapper.Id);
            return string.Concat(parts);
        }

        public void Clear()
        {
            pending.Clear();
        }
    }
}
