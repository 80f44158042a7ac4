using UnityEngine;

// Spins its object around its own axes while its status is Rotating (a thrown bomb's shell).
public class SimpleRotate : MonoBehaviour
{
    public enum Status
    {
        Stopped,
        Rotating
    }

    public Status status = Status.Stopped;
    public Vector3 degreesPerSecond = new Vector3(720f, 0f, 0f);

    void Update()
    {
        if (status == Status.Rotating)
        {
            transform.Rotate(degreesPerSecond * Time.deltaTime);
        }
    }
}
