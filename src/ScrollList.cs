/*
 * Routes touch input for a list of selectable items seen through one camera. Update hands each
 * finger to its own ScrollListTouchTracker, made on first contact. The tracker calls back into
 * TouchInScrollList, OnTouch, OnDrag and the swipe hooks. A tap is resolved by a raycast against
 * the item layer mask and passed on to the ScrollListItem that was hit. Start builds the masks, so
 * touches rely on it having run.
 */
using UnityEngine;

public class ScrollList : MonoBehaviour
{
	private const int MAX_TOUCHES = 20;
	
	public Camera scrollCamera;
	public string scrollListLayer = null;
	public string scrollItemLayer = null;
	public GameObject scrollListListener;
	public ScrollListItem[] listItems;
	
	private ScrollListTouchTracker[] touchTrackers;
	private bool touchEnabled = true;
	
	private LayerMask scrollListMask = -1;
	private LayerMask scrollItemMask = -1;
	
	// Use this for initialization
	void Start ()
	{
		// Indexed by fingerId and filled lazily; a tracker is kept for reuse whenever the same
		// finger id touches again.
		touchTrackers = new ScrollListTouchTracker[MAX_TOUCHES];
		if (scrollCamera != null)
		{
			if (scrollListLayer != null)
			{
				// NameToLayer gives -1 for an unknown name, so the checks below fall back to the
				// camera's culling mask. Otherwise the layer index becomes a one-bit mask, so
				// layer 8 gives 256.
				scrollListMask = LayerMask.NameToLayer(scrollListLayer);
			}
			if (scrollItemLayer != null)
			{
				scrollItemMask = LayerMask.NameToLayer(scrollItemLayer);
			}
			if (scrollListMask == -1)
			{
				scrollListMask = scrollCamera.cullingMask;
			}
			else
			{
				scrollListMask = 1 << scrollListMask;
			}
			if (scrollItemMask == -1)
			{
				scrollItemMask = scrollCamera.cullingMask;
			}
			else
			{
				scrollItemMask = 1 << scrollItemMask;
			}
		}
		else
		{
			Debug.Log("ScrollList: No Camera Specified");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.touchCount > 0 && touchEnabled)
		{
			Touch[] touches = Input.touches;
			
			foreach(Touch touch in touches)
			{
				// Fingers with an id of 20 or more are ignored because they would fall outside the
				// tracker array.
				if (touch.fingerId < MAX_TOUCHES)
				{
					ScrollListTouchTracker tracker = touchTrackers[touch.fingerId];
					if (tracker == null)
					{
						tracker = new ScrollListTouchTracker(touch, this);
						touchTrackers[touch.fingerId] = tracker;
					}
					if (tracker != null)
					{
						tracker.UpdateTouch(touch);
					}
				}
			}
		}
	}
	
	public bool TouchInScrollList(Vector2 touchPos)
	{
		// A hit on the list layer means the touch lies over the list's collider.
		return GetHitInfo(touchPos, scrollListMask) != null;
	}
	
	public void OnTouch(Vector2 touchPos)
	{
		HitInfo info = GetHitInfo(touchPos, scrollItemMask);
		if (info != null)
		{
			RaycastHit hit = info.hit;
			Collider hitCollider = hit.collider;
			if (hitCollider != null)
			{
				GameObject hitObject = hitCollider.gameObject;
				if (hitObject != null)
				{
					ScrollListItem scrollListItem = hitObject.GetComponent<ScrollListItem>();
					if (scrollListItem != null)
					{
						OnScrollItemSelected(scrollListItem);
					}
				}
			}
		}
	}
	
	public void OnDrag(float xDelta, float yDelta)
	{
	}
	
	public void OnHorizontalSwipe(float deltaX, float deltaY, float deltaTime)
	{
	}
	
	public void OnVerticalSwipe(float deltaX, float deltaY, float deltaTime)
	{
	}
	
	public HitInfo GetHitInfo(Vector2 touchPos, LayerMask layerMask)
	{
		if (scrollCamera != null)
		{
			Vector3 viewportPos = scrollCamera.ScreenToViewportPoint(touchPos);
			// Viewport coordinates fall in 0..1 only inside this camera's rect, so touches outside
			// it cast no ray.
			if (!float.IsNaN(viewportPos.x) && !float.IsNaN(viewportPos.y) && viewportPos.x >= 0 && viewportPos.x <= 1 && viewportPos.y >= 0 && viewportPos.y <= 1) // Make sure the position within the viewport
			{
				Ray touchRay = scrollCamera.ViewportPointToRay(viewportPos);
				
				// The ray reaches only as far as the span between the camera's near and far clip
				// planes.
				float rayRange = scrollCamera.farClipPlane - scrollCamera.nearClipPlane;
				RaycastHit hit;
				bool didHit = Physics.Raycast(touchRay, out hit, rayRange, layerMask.value);
				if (didHit)
				{
					return new HitInfo(hit);
				}
			}
		}
		return null;
	}
	
	public void OnScrollItemSelected(ScrollListItem itemSelected)
	{
		if (itemSelected != null)
		{
			itemSelected.OnItemSelected(this);
		}
	}
	
	public void UpdateList()
	{
		// Refreshes every item's count label; listItems has to be assigned, because it is not
		// null-checked.
		foreach (ScrollListItem item in listItems)
		{
			item.UpdateListItem();
		}
	}
}
