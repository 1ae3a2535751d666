/*
 * Shows floating score text that faces the camera, drifts upward, fades out and destroys itself.
 * ShowText must be called once after the object is created: it places, sizes and colours the
 * TextMesh and sets isFading. Update does nothing until isFading is set, then runs the fade each
 * frame.
 */
using System;
using UnityEngine;

public class PointsText : MonoBehaviour
{
    private const float POINTS_TEXT_CLOSE_SCALE = 0.1f;
    private const float POINTS_TEXT_FAR_SCALE = 0.55f;

    private bool isFading;

    private float pointsTextAlpha;
    private TextMesh pointsTextMesh;
    private float pointsTextYPos;
    private Vector3 pointsTextScale;

    private GameObject playerObject;
    private float distanceToPlayer;

    private Transform pointsTextPos;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isFading && transform != null && playerObject != null)
        {
            // Point the text at the player
            transform.LookAt(playerObject.transform);
            // LookAt turns the object's forward axis toward the camera, and the 180-degree yaw
            // turns it around so the text's readable side faces the camera.
            transform.Rotate(new Vector3(0, 180, 0));
            // Alpha drops by 0.4 per second, so text that starts fully opaque is destroyed after
            // about 2.5 seconds.
            pointsTextAlpha -= 0.4f * Time.deltaTime;
            // The scale comes from the distance captured in ShowText: a lerp from 0.1 to 0.55 over
            // 0 to 100 units, clamped. At 50 units the scale is 0.325, and beyond 100 units it
            // stays at 0.55. The distance is not recomputed here, so the size stays fixed while
            // the text fades.
            float scale = Mathf.Lerp(POINTS_TEXT_CLOSE_SCALE, POINTS_TEXT_FAR_SCALE,
                                     distanceToPlayer / 100);
            pointsTextScale = new Vector3(scale, scale, scale);
            transform.localScale = pointsTextScale;
            if (pointsTextMesh != null)
            {
                 Color oldColor = pointsTextMesh.renderer.material.color;
                pointsTextMesh.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, pointsTextAlpha);
                // The text rises 0.5 units per second from the Y set in ShowText. X and Z stay
                // where ShowText put them.
                pointsTextYPos += 0.5f * Time.deltaTime;
                transform.position = new Vector3(transform.position.x, pointsTextYPos, transform.position.z);
            }
            if (pointsTextAlpha <= 0)
            {
                Destroy(gameObject);
            }
        }
    }

    public void ShowText(String text, Color color, Transform textPosition)
    {
        pointsTextPos = textPosition;
        pointsTextMesh = GetComponent<TextMesh>();
        // The player is found through the MainCamera tag. Distance and facing are both measured
        // against that object.
        playerObject = GameObject.FindGameObjectWithTag("MainCamera");
        if (playerObject != null && pointsTextMesh != null)
        {
            distanceToPlayer = Vector3.Distance(transform.position, playerObject.transform.position);
            float scale = Mathf.Lerp(POINTS_TEXT_CLOSE_SCALE, POINTS_TEXT_FAR_SCALE,
                                     distanceToPlayer / 100);
            if (pointsTextPos != null)
            {
                pointsTextYPos = pointsTextPos.position.y;
                transform.position = new Vector3(pointsTextPos.position.x, pointsTextYPos, pointsTextPos.position.z);
            }
            else
            {
                // With no anchor transform, the text is offset from its own spawn point by +1 on
                // X, +1.5 on Y and -1 on Z.
                pointsTextYPos = transform.position.y + 1.5f;
                transform.position = new Vector3(transform.position.x + 1, pointsTextYPos, transform.position.z - 1);
                Debug.Log("PointsTextPos is null");
            }
            pointsTextScale = new Vector3(scale, scale, scale);
            transform.localScale = pointsTextScale;

            pointsTextMesh.text = text;
            pointsTextMesh.renderer.material.color = color;
            // The fade starts from the given colour's alpha, so a colour with alpha 0.5 fades out
            // in half the usual time.
            pointsTextAlpha = color.a;

            // Point the text at the player
            transform.LookAt(playerObject.transform);
            transform.Rotate(new Vector3(0, 180, 0));

            isFading = true;
        }
        else if (playerObject == null)
        {
            Debug.Log("PointsText: playerObject is null");
        }
        else
        {
            Debug.Log("PointsText: pointsTextMesh is null");
        }
    }
}
