/*
 * Snaps the camera to a start marker, then each frame eases its position and rotation toward a
 * destination marker.
 */
using UnityEngine;

public class MenuCamControl : MonoBehaviour
{
    public GameObject startPos;
    public GameObject destinationPos;
    private float fMoveSpeed = 2;
    private float fRotationSpeed = 2;

    void Start()
    {
        transform.position = startPos.transform.position;
        transform.rotation = startPos.transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        // Lerping from the current pose by speed times deltaTime closes a fixed share of the
        // remaining gap each frame, so the motion slows near the target.
        transform.position = Vector3.Lerp(transform.position, destinationPos.transform.position, fMoveSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, destinationPos.transform.rotation, fRotationSpeed * Time.deltaTime);
    }
}
