// Stand-in for the networking library Mirror's interest management: a component on the network
// manager's object that the server uses (NetworkServer.aoi) to choose which connections observe
// (are sent) each spawned object, and TeamInterestManagement, which shows an object with a
// NetworkTeam only to the connections whose player has the same team id (unless forceShown), and
// objects without a NetworkTeam to everyone. A team id that changes hides the object from the
// old team's clients and shows it to the new team's.
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    [DisallowMultipleComponent]
    public abstract class InterestManagement : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
            NetworkServer.aoi = this;
        }

        /// <summary>Whether a connection that gets ready observes the spawned object.</summary>
        public abstract bool OnCheckObserver(NetworkIdentity identity, NetworkConnectionToClient newObserver);

        /// <summary>Adds the connections that observe the object (its owner's is added by the server anyway).</summary>
        public abstract void OnRebuildObservers(NetworkIdentity identity, HashSet<NetworkConnectionToClient> newObservers);

        public virtual void OnSpawned(NetworkIdentity identity) { }

        public virtual void OnDestroyed(NetworkIdentity identity) { }

        /// <summary>Forgets everything when the server shuts down.</summary>
        public virtual void ResetState() { }
    }

    public class TeamInterestManagement : InterestManagement
    {
        private readonly Dictionary<string, HashSet<NetworkIdentity>> teamObjects = new Dictionary<string, HashSet<NetworkIdentity>>();
        private readonly Dictionary<NetworkIdentity, string> lastObjectTeam = new Dictionary<NetworkIdentity, string>();

        public override void ResetState()
        {
            teamObjects.Clear();
            lastObjectTeam.Clear();
        }

        public override void OnSpawned(NetworkIdentity identity)
        {
            if (!identity.TryGetComponent(out NetworkTeam networkTeam))
                return;
            lastObjectTeam[identity] = networkTeam.teamId;
            if (string.IsNullOrWhiteSpace(networkTeam.teamId))
                return;
            Team(networkTeam.teamId).Add(identity);
            // The team's other objects now have one more observer (the new object's owner).
            RebuildTeamObservers(networkTeam.teamId);
        }

        public override void OnDestroyed(NetworkIdentity identity)
        {
            if (!lastObjectTeam.TryGetValue(identity, out string team))
                return;
            lastObjectTeam.Remove(identity);
            if (!string.IsNullOrWhiteSpace(team) && teamObjects.TryGetValue(team, out HashSet<NetworkIdentity> objects) && objects.Remove(identity))
                RebuildTeamObservers(team);
        }

        /// <summary>Finds the spawned objects whose team id changed and rebuilds the observers of both teams.</summary>
        private void Update()
        {
            if (!NetworkServer.active)
                return;
            var changed = new List<NetworkIdentity>();
            var dirtyTeams = new HashSet<string>();
            foreach (NetworkIdentity identity in NetworkServer.spawned.Values)
            {
                if (identity == null || !lastObjectTeam.TryGetValue(identity, out string oldTeam) || !identity.TryGetComponent(out NetworkTeam networkTeam))
                    continue;
                string newTeam = networkTeam.teamId;
                if (newTeam == oldTeam)
                    continue;
                changed.Add(identity);
                if (!string.IsNullOrWhiteSpace(oldTeam))
                {
                    teamObjects[oldTeam].Remove(identity);
                    dirtyTeams.Add(oldTeam);
                }
                lastObjectTeam[identity] = newTeam;
                if (!string.IsNullOrWhiteSpace(newTeam))
                {
                    Team(newTeam).Add(identity);
                    dirtyTeams.Add(newTeam);
                }
            }
            foreach (string team in dirtyTeams)
            {
                RebuildTeamObservers(team);
                if (teamObjects[team].Count == 0)
                    teamObjects.Remove(team);
            }
            // An object that left for no team is in neither set any more.
            foreach (NetworkIdentity identity in changed)
                NetworkServer.RebuildObservers(identity);
        }

        private HashSet<NetworkIdentity> Team(string teamId)
        {
            if (!teamObjects.TryGetValue(teamId, out HashSet<NetworkIdentity> objects))
                teamObjects[teamId] = objects = new HashSet<NetworkIdentity>();
            return objects;
        }

        private void RebuildTeamObservers(string teamId)
        {
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(teamObjects[teamId]))
                if (identity != null)
                    NetworkServer.RebuildObservers(identity);
        }

        public override bool OnCheckObserver(NetworkIdentity identity, NetworkConnectionToClient newObserver)
        {
            if (!identity.TryGetComponent(out NetworkTeam identityTeam) || identityTeam.forceShown)
                return true;
            // An empty id is no team.
            if (string.IsNullOrWhiteSpace(identityTeam.teamId))
                return false;
            if (!newObserver.identity.TryGetComponent(out NetworkTeam observerTeam) || observerTeam.forceShown)
                return true;
            if (string.IsNullOrWhiteSpace(observerTeam.teamId))
                return false;
            return identityTeam.teamId == observerTeam.teamId;
        }

        public override void OnRebuildObservers(NetworkIdentity identity, HashSet<NetworkConnectionToClient> newObservers)
        {
            if (!identity.TryGetComponent(out NetworkTeam networkTeam) || networkTeam.forceShown)
            {
                // Everyone who has joined with a player.
                foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values)
                    if (conn.isAuthenticated && conn.identity != null)
                        newObservers.Add(conn);
                return;
            }
            if (string.IsNullOrWhiteSpace(networkTeam.teamId) || !teamObjects.TryGetValue(networkTeam.teamId, out HashSet<NetworkIdentity> objects))
                return;
            foreach (NetworkIdentity member in objects)
                if (member != null && member.connectionToClient != null)
                    newObservers.Add(member.connectionToClient);
        }
    }
}
