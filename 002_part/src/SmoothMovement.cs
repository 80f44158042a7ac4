/*
 * Smooths a networked object's pose. The owner writes position then rotation to the Photon stream,
 * and other clients read them back in the same order into targets that Update moves toward.
 */
using UnityEngine;

public class SmoothMovement : Photon.MonoBehaviour {
    Vector3 correctPlayerPos;
    Quaternion correctPlayerRot;

    void Update()
    {
        if (!photonView.isMine)
        {
            // Each frame covers deltaTime*5 of the remaining gap, which is about 8% per frame at
            // 60 fps.
            transform.position = Vector3.Lerp(transform.position, correctPlayerPos, Time.deltaTime * 5); //5 is just a speed number
            transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 5);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if(stream.isWriting){
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }else{
            correctPlayerPos = (Vector3)stream.ReceiveNext();
            correctPlayerRot = (Quaternion)stream.ReceiveNext();
        }
    }
}
