using UnityEngine;

// Moves an object frame by frame: to a point at a speed, or along a direction until it is destroyed.
public class SimpleMove : MonoBehaviour
{
	Vector3 targetPosition;
	Vector3 direction;
	float speed;
	bool isMovingToTarget;

	// Moves the object's world position toward targetPosition at speed units a second and stops there.
	public static void MoveTo(GameObject go, Vector3 targetPosition, float speed)
	{
		SimpleMove simpleMove = GetSimpleMove(go);
		simpleMove.isMovingToTarget = true;
		simpleMove.targetPosition = targetPosition;
		simpleMove.speed = speed;
		simpleMove.enabled = true;
	}

	// Keeps moving the object along direction at speed units a second.
	public static void Move(GameObject go, float speed, Vector3 direction)
	{
		SimpleMove simpleMove = GetSimpleMove(go);
		simpleMove.isMovingToTarget = false;
		simpleMove.direction = direction;
		simpleMove.speed = speed;
		simpleMove.enabled = true;
	}

	static SimpleMove GetSimpleMove(GameObject go)
	{
		SimpleMove simpleMove = go.GetComponent<SimpleMove>();
		if (simpleMove == null)
		{
			simpleMove = go.AddComponent<SimpleMove>();
		}
		return simpleMove;
	}

	void Update()
	{
		if (isMovingToTarget)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
			if (transform.position == targetPosition)
			{
				enabled = false;
			}
		}
		else
		{
			transform.position += direction * speed * Time.deltaTime;
		}
	}
}
