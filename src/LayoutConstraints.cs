/*
 * Pins a GameObject's world position to an edge or the center of an orthographic UI camera's view,
 * or measures the padding that its current position implies. ApplyConstraints moves the object,
 * and LearnConstraints inverts the same formulas, so running Learn and then Apply leaves the
 * object where it was. Both methods get the camera from findUICamera, which caches it in uiCamera.
 * Each axis is handled independently and z is never changed. Start applies the constraints once,
 * so if the camera later moves or its aspect changes, ApplyConstraints has to be called again.
 */
using UnityEngine;

public class LayoutConstraints : MonoBehaviour{
    public enum HorizontalConstraint{ NONE, LEFT, RIGHT, MIDDLE };
    public HorizontalConstraint horizontalConstraint = HorizontalConstraint.NONE;
    public enum VerticalConstraint{ NONE, TOP, BOTTOM, MIDDLE };
    public VerticalConstraint verticalConstraint = VerticalConstraint.NONE;
    /// <summary>
    /// A positive padding always pulls the object inward from the chosen edge: it is added for LEFT
    /// and BOTTOM and subtracted for RIGHT and TOP. For MIDDLE it is a signed offset from the
    /// camera center.
    /// </summary>
    public float horizontalPadding = 0.0f;
    public float verticalPadding = 0.0f;
    private Camera uiCamera;

    private void Start(){
        ApplyConstraints();
    }

    public void ApplyConstraints(){
        Camera cam = null;

        if(horizontalConstraint != HorizontalConstraint.NONE){
            // The camera is looked up only when an axis is constrained. The vertical block reuses
            // the camera if this block already fetched it.
            cam = (cam == null) ? findUICamera() : cam;

            switch(horizontalConstraint){
                case HorizontalConstraint.LEFT:
                    // orthographicSize is half the view height, so orthographicSize * aspect is
                    // half the view width. Example: camera x 0, size 5, aspect 1.6 and padding 1
                    // give x = 0 - 8 + 1 = -7.
                    gameObject.transform.position = new Vector3(cam.transform.position.x - (cam.orthographicSize * cam.aspect) + horizontalPadding,
                        gameObject.transform.position.y, gameObject.transform.position.z);
                break;

                case HorizontalConstraint.RIGHT:
                    gameObject.transform.position = new Vector3(cam.transform.position.x + (cam.orthographicSize * cam.aspect) - horizontalPadding,
                        gameObject.transform.position.y, gameObject.transform.position.z);
                break;

                case HorizontalConstraint.MIDDLE:
                    gameObject.transform.position = new Vector3(cam.transform.position.x + horizontalPadding,
                        gameObject.transform.position.y, gameObject.transform.position.z);
                break;
            }
        }

        if(verticalConstraint != VerticalConstraint.NONE){
            cam = (cam == null) ? findUICamera() : cam;

            switch(verticalConstraint){
                case VerticalConstraint.TOP:
                    // Example: camera y 2, size 5 and padding 0.5 put the object at y 6.5, half a
                    // unit below the top edge.
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x,
                        cam.transform.position.y + cam.orthographicSize - verticalPadding, gameObject.transform.position.z);
                break;

                case VerticalConstraint.BOTTOM:
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x,
                        cam.transform.position.y - cam.orthographicSize + verticalPadding, gameObject.transform.position.z);
                break;

                case VerticalConstraint.MIDDLE:
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x,
                        cam.transform.position.y + verticalPadding, gameObject.transform.position.z);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the Camera on the object tagged UICamera, falling back to Camera.main only when no
    /// object carries that tag. A camera that is found is cached; a null result is looked up again
    /// on the next call.
    /// </summary>
    private Camera findUICamera(){
        if(uiCamera == null){
            // find new camera by tag
            GameObject cameraObject = GameObject.FindGameObjectWithTag("UICamera");
            if(cameraObject != null){
                uiCamera = cameraObject.GetComponent<Camera>();
            }
            else{
                // backup just use main
                uiCamera = Camera.main;
            }
        }

        return uiCamera;
    }

    public void LearnConstraints(){
        Camera cam = null;

        if(horizontalConstraint != HorizontalConstraint.NONE){
            cam = (cam == null) ? findUICamera() : cam;

            switch(horizontalConstraint){
                case HorizontalConstraint.LEFT:
                    // Inverse of the LEFT placement. With the camera from the earlier example, the
                    // left edge is at -8, so an object at x -7 yields a padding of 1.
                    horizontalPadding = gameObject.transform.position.x - (cam.transform.position.x - (cam.orthographicSize * cam.aspect));
                break;

                case HorizontalConstraint.RIGHT:
                    horizontalPadding = -gameObject.transform.position.x + (cam.transform.position.x + (cam.orthographicSize * cam.aspect));
                break;

                case HorizontalConstraint.MIDDLE:
                    horizontalPadding = gameObject.transform.position.x - cam.transform.position.x;
                break;
            }
        }

        if(verticalConstraint != VerticalConstraint.NONE){
            cam = (cam == null) ? findUICamera() : cam;

            switch(verticalConstraint){
                case VerticalConstraint.TOP:
                    // Distance below the top edge. An object above the view gives a negative
                    // padding.
                    verticalPadding = -gameObject.transform.position.y + cam.transform.position.y + cam.orthographicSize;
                break;

                case VerticalConstraint.BOTTOM:
                    verticalPadding = gameObject.transform.position.y - (cam.transform.position.y - cam.orthographicSize);
                break;

                case VerticalConstraint.MIDDLE:
                    verticalPadding = gameObject.transform.position.y - cam.transform.position.y;
                break;
            }
        }
    }
}
