// Stand-in for PUN's Photon.MonoBehaviour and Photon.PunBehaviour: a component's photonView and the callbacks PhotonNetwork sends by name.

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
	}
}
