// Stand-in for Photon PUN (Photon.Pun.PhotonView, PunRPC, RpcTarget, MonoBehaviourPunCallbacks): RPCs reach the [PunRPC] methods of the view's components in this process; no other client exists here.
using System;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public enum RpcTarget { All, Others, AllBuffered, OthersBuffered }

    public class PhotonView : MonoBehaviour
    {
        /// <summary>The PhotonView on the component's object or a parent. A scene that calls this holds one; where none
        /// was wired (no scene files here), the object gets one, as the scene would have given it.</summary>
        public static PhotonView Get(Component component)
        {
            PhotonView view = component.GetComponentInParent<PhotonView>();
            if (view == null) view = component.gameObject.AddComponent<PhotonView>();
            return view;
        }

        /// <summary>All/AllBuffered run here; Others go to the other clients, and there are none in this process.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!CanSend(methodName, target, parameters)) return;
            if (target == RpcTarget.All || target == RpcTarget.AllBuffered) Execute(methodName, parameters);
        }

        /// <summary>Runs here if the player is the local one; any other player is not in this process.</summary>
        public void RPC(string methodName, Photon.Realtime.Player targetPlayer, params object[] parameters)
        {
            if (!CanSend(methodName, targetPlayer, parameters)) return;
            if (targetPlayer == PhotonNetwork.LocalPlayer) Execute(methodName, parameters);
        }

        /// <summary>Each RPC sent from a room, as it goes on the wire (method, target, arguments): what a test reads of what the other clients would get.</summary>
        public static event Action<string, object, object[]> Sent;

        static bool CanSend(string methodName, object target, object[] parameters)
        {
            if (PhotonNetwork.InRoom) { Sent?.Invoke(methodName, target, parameters); return true; }
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return false;
        }

        /// <summary>Calls the [PunRPC] methods of that name on this object's components, with the arguments as sent
        /// (or, for a method taking one object[], the arguments as that array, as PUN does).</summary>
        void Execute(string methodName, object[] parameters)
        {
            object[] args = parameters ?? new object[0];
            int called = 0;
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) continue;
                    ParameterInfo[] ps = method.GetParameters();
                    bool match = ps.Length == args.Length && ps.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok);
                    if (match) method.Invoke(behaviour, args);
                    else if (ps.Length == 1 && ps[0].ParameterType == typeof(object[])) method.Invoke(behaviour, new object[] { args });
                    else continue;
                    called++;
                }
            }
            if (called == 0)
                Debug.LogError("PhotonView on " + gameObject.name + " has no [PunRPC] method '" + methodName + "' that takes " + args.Length + " argument(s).");
        }
    }

    /// <summary>Registered for the network callbacks while enabled.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() { PhotonNetwork.AddCallbackTarget(this); }
        public virtual void OnDisable() { PhotonNetwork.RemoveCallbackTarget(this); }

        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnRoomListUpdate(System.Collections.Generic.List<RoomInfo> roomList) { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient) { }
        public virtual void OnPlayerPropertiesUpdate(Photon.Realtime.Player targetPlayer, Hashtable changedProps) { }
    }
}
