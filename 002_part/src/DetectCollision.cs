using System;
using UnityEngine;

// Sits on a collider (a melee hit area, a zombie's bullet or tornado) and tells its owner what it touched.
public class DetectCollision : MonoBehaviour
{
    public Action<GameObject> onHit;

    void OnTriggerEnter(Collider other)
    {
        Report(other.gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        Report(collision.gameObject);
    }

    private void Report(GameObject obj)
    {
        if (onHit != null && obj != null)
        {
            onHit(obj);
        }
    }
}
