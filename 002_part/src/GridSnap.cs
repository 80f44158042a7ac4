using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal scrolling grid to whole cell steps and enlarges the child sitting at the
/// snapped spot.
/// </summary>
public class GridSnap : MonoBehaviour {
	GridLayoutGroup grid;
	RectTransform rect;
	ScrollRect scrollRect;

	bool done = false;
	float t;

	Vector2 targetPos = new Vector2(2f,2f);

	// Use this for initialization
	void Start () {
		grid = GetComponent<GridLayoutGroup>();
		rect = GetComponent<RectTransform>();
		scrollRect = GetComponentInParent<ScrollRect>();

		// Content width example: 3 children, cell 100, spacing 10 gives (3+2)*100 + 2*10 = 520.
		rect.sizeDelta = new Vector2((transform.childCount + 2f) * (grid.cellSize.x) + (transform.childCount - 1f) * grid.spacing.x, rect.sizeDelta.y);
	}

	public void Update()
	{
		// The lerp factor is 15 per second, capped at 1 so a long frame lands on the target
		// instead of passing it.
		t = Time.deltaTime * 15.0f;
		if(t > 1.0f) t = 1.0f;

		//****************
		//Perfoming Checks

		//Finish movement before until some velocity is done
		if(Mathf.Abs(scrollRect.velocity.x) > 800f && done == false) touchUp();

		//Lerping to target position and animating items
		if(done == false && Mathf.Abs(scrollRect.velocity.x) < 800f)
		{
			// Snapping only runs below 800 units/s. Faster than that, touchUp keeps recomputing
			// the target each frame.
			rect.localPosition = Vector2.Lerp(rect.localPosition, targetPos, t);

			if(Vector3.Distance(rect.localPosition, targetPos) < 0.001f)
			{
				rect.localPosition = targetPos;

				done = true;
			}
		}

		//*****************
		//Animate Items

		//Calculate which icon is centered
		Vector2 curPos;
		
		Vector3 rPos = rect.localPosition;
		// The offset is negated because moving content left brings later children to the centre. A
		// child scales up only when its x equals this value exactly.
		curPos = new Vector2(Mathf.Round(rPos.x / (grid.cellSize.x + grid.spacing.x))
		                     * (grid.cellSize.x + grid.spacing.x) * -1f , 0);

		for(int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);

			//Scale
			if(child.localPosition.x == curPos.x) child.localScale = Vector3.Lerp(child.localScale, new Vector3(1.5f, 1.5f, 1), t);
			else child.localScale = Vector3.Lerp(child.localScale, new Vector3(1.0f, 1.0f, 1), t);
		}
	}

	public void touchDown()
	{
		// Stops the snap lerp so it does not fight the finger while dragging.
		done = true;
	}

	public void touchUp()
	{
		//Make target position
		float targetX = Mathf.Round(rect.localPosition.x / (grid.cellSize.x + grid.spacing.x))
			* (grid.cellSize.x + grid.spacing.x);

		//Limit target position to prevent going out of scroll bounds
		targetX = Mathf.Sign(targetX) * Mathf.Min(Mathf.Abs(targetX), (rect.rect.width - scrollRect.GetComponent<RectTransform>().rect.width) / 2);

		// The target is rounded to a whole step of cell + spacing, then clamped to half the extra
		// width. Example: cell 100, spacing 10, x = -234 gives round(-2.13) * 110 = -220.
		targetPos = new Vector2(targetX , 0);

		done = false;
	}
}
