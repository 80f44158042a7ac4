/*
 * Base behaviour for an item in a match. Unity's Awake, Start and Update forward to the virtual
 * OnAwake, OnStart and OnUpdate hooks, and Start first loads the merged item data for itemID from
 * ItemDataController. Throw detaches the object and fills a 15-point arc toward a target. Update
 * then walks the object along that arc and calls onCompleteMoveToPosition once after the last
 * point.
 */
using ExtensionPlugins;
using UnityEngine;

public class ItemInMatchController : MonoBehaviour
{
	public string itemID;
	public CharacterControllerInMatch player;
	public ItemDataController.ItemData data;

	public virtual void OnAwake()
	{

	}

	public virtual void OnStart()
	{

	}

	public virtual void OnUpdate()
	{

	}

	/// <summary>
	/// Throw state written by Throw and read by Update.
	/// </summary>
	public ForThrowableItem forThrowableItem = new ForThrowableItem();
	public class ForThrowableItem
	{
		public bool isThrow;
		public Vector3[] throwMovementPoints;
		public int currentPointIndex;
		public System.Action onCompleteMoveToPosition;
	}

	private void Awake()
	{
		OnAwake();
	}

	void Start()
    {
		// Start runs after Awake, so an itemID set right after spawning is seen here. An unknown
		// ID leaves data null.
		if (itemID != string.Empty)
		{
			data = Singleton<ItemDataController>.Instance.GetItemDataByID(itemID);
		}
		OnStart();
    }

    void Update()
	{
		if (forThrowableItem.isThrow)
		{
			// Steps at most 0.8 units each frame, independent of Time.deltaTime.
			transform.position = Vector3.MoveTowards(transform.position, forThrowableItem.throwMovementPoints[forThrowableItem.currentPointIndex], 0.8f);
			float dist = Vector3.Distance(transform.position, forThrowableItem.throwMovementPoints[forThrowableItem.currentPointIndex]);
			// A point counts as reached within 1 unit.
			if (dist <= 1f)
			{
				forThrowableItem.currentPointIndex++;
			}

			if (forThrowableItem.currentPointIndex >= forThrowableItem.throwMovementPoints.Length)
			{
				forThrowableItem.isThrow = false;
				if (forThrowableItem.onCompleteMoveToPosition != null)
				{
					forThrowableItem.onCompleteMoveToPosition.Invoke();
					forThrowableItem.onCompleteMoveToPosition = null;
				}
			}
		}
		OnUpdate();
	}

	public virtual void Throw(Vector3 position)
	{
		gameObject.transform.parent = null;
		forThrowableItem.throwMovementPoints = GetParabolicMovementPoints(transform.position, position);
		forThrowableItem.isThrow = true;
		// Quay shell
		if (gameObject.GetChildByName("Main", false) != null && gameObject.GetChildByName("Main", false).GetComponent<SimpleRotate>() != null)
		{
			gameObject.GetChildByName("Main", false).GetComponent<SimpleRotate>().status = SimpleRotate.Status.Rotating;
		}
    }

    /// <summary>
    /// Returns 15 points after the start, the last at the landing spot. x and z advance in equal
    /// steps, and y follows a parabola through (0, start y), (7.5, mean height + 3) and (15,
    /// landing y). For example, start and landing at y 0 peak at 3.
    /// </summary>
    public Vector3[] GetParabolicMovementPoints(Vector3 startingPos, Vector3 arrivingPos)
    {
        int pointsCount = 15;
        var result = new Vector3[pointsCount];
        var sPos = new Vector3(0, startingPos.y, startingPos.z);
        var aPos = new Vector3(0, arrivingPos.y, arrivingPos.z);
        Vector3 middlePoint;
        middlePoint = new Vector3();
        Vector3 offset = new Vector3(0, 3, 0);

        middlePoint = (aPos - sPos) / 2 + offset;
        var mPos = sPos + middlePoint;

        // The height is a parabola over the step of the throw (0 to pointsCount) through the start, the top and the landing.
        var x1 = 0f;
        var y1 = startingPos.y;
        var x2 = (float)pointsCount;
        var y2 = arrivingPos.y;
        var x3 = pointsCount / 2f;
        var y3 = mPos.y;

        var denominator = (x1 - x2) * (x1 - x3) * (x2 - x3);
        var unitX = (arrivingPos.z - startingPos.z) / pointsCount;
        var unitZ = (arrivingPos.x - startingPos.x) / pointsCount;
        var A = (x3 * (y2 - y1) + x2 * (y1 - y3) + x1 * (y3 - y2)) / denominator;
        var B = (float)(System.Math.Pow(x3, 2) * (y1 - y2) + System.Math.Pow(x2, 2) * (y3 - y1) + System.Math.Pow(x1, 2) * (y2 - y3)) / denominator;
        var C = (x2 * x3 * (x2 - x3) * y1 + x3 * x1 * (x3 - x1) * y2 + x1 * x2 * (x1 - x2) * y3) / denominator;

        // Names are swapped: x carries world z and z carries world x, and the Vector3 is rebuilt
        // as (z, y, x).
        var x = startingPos.z;
        var z = startingPos.x;
        for (int i = 0; i < pointsCount; i++)
        {
            x += unitX;
            z += unitZ;

            var y = A * (i + 1) * (i + 1) + B * (i + 1) + C;
            result[i] = new Vector3(z, y, x);
        }

        return result;
    }
}
