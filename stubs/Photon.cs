// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime), a client of Photon's game servers, which no
// registry serves: one local client, actor 1 and master client, in a room whose PlayerCount the host sets.
// An RPC runs at once on this client, whatever its target. Written from the scripts' calls; not Photon's code.
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Realtime
{
    public class Player
    {
        public readonly int ActorNumber;

        public Player(int actorNumber) => ActorNumber = actorNumber;

        public bool IsMasterClient => ActorNumber == 1;
    }

    public class Room
    {
        public int PlayerCount = 1;
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { All, MasterClient, AllBuffered, AllViaServer, AllBufferedViaServer }

    public class PunRPC : System.Attribute { }

    public static class PhotonNetwork
    {
        public static readonly Player LocalPlayer = new(1);
        public static Room CurrentRoom = new();

        // A live copy of the prefab that the host added to Resources under that name.
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0) =>
            UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation);

        public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

        public static void Disconnect() => CurrentRoom = null;
    }

    public class PhotonView : MonoBehaviour
    {
        public Player Owner = PhotonNetwork.LocalPlayer;

        public int ViewID => id;
        public bool IsMine => Owner.ActorNumber == PhotonNetwork.LocalPlayer.ActorNumber;

        public static PhotonView Find(int viewID) => FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.ViewID == viewID);

        // Calls the [PunRPC] methods of that name on the object's components whose parameters take the
        // arguments (a null takes any); where none does, logs an error and calls nothing.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            var calls = gameObject.components.SelectMany(c => c.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == methodName && m.IsDefined(typeof(PunRPC)) && Takes(m.GetParameters(), parameters))
                .Select(m => (c, m))).ToList();
            if (calls.Count == 0)
            {
                Debug.LogError("RPC " + methodName + " found no method that takes its " + parameters.Length + " arguments");
            }
            foreach (var (component, method) in calls)
            {
                method.Invoke(component, parameters);
            }
        }

        static bool Takes(ParameterInfo[] parameters, object[] arguments) => parameters.Length == arguments.Length &&
            parameters.All(p => arguments[p.Position] == null || p.ParameterType.IsInstanceOfType(arguments[p.Position]));
    }

    public static class GameObjectExtensions
    {
        public static PhotonView GetPhotonView(this GameObject gameObject) => gameObject.GetComponent<PhotonView>();
    }
}
