/*
 * Open slides the door sideways for about one second at 2 units per second and then hides its mesh
 * renderer. Close shows the renderer first and slides it back the same way.
 */
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;

public class MazeExitDoor : MonoBehaviour
{
    private MeshRenderer blockRenderer;

    public bool OpenLeft = true;

    // Use this for initialization
    void Start ()
    {
	    blockRenderer = GetComponent<MeshRenderer>();
	}

    public void Open()
    {
        StartCoroutine(OpenDoor());
    }

    IEnumerator OpenDoor()
    {
        // f grows by the following frame's delta after each move, so the door travels about 2
        // units, depending on frame times.
        for (float f = 0.0f; f < 1.0f;)
        {
            // OpenLeft picks world left or right; CloseDoor subtracts the same direction.
            var dir = OpenLeft ? Vector3.left : Vector3.right;
            transform.position += dir * Time.deltaTime * 2;
            yield return null;
            f += Time.deltaTime;
        }
        blockRenderer.enabled = false;
    }

    public void Close()
    {
        StartCoroutine(CloseDoor());
    }

    IEnumerator CloseDoor()
    {
        blockRenderer.enabled = true;
        for (float f = 0.0f; f < 1.0f;)
        {
            var dir = OpenLeft ? Vector3.left : Vector3.right;
            transform.position -= dir * Time.deltaTime * 2;
            yield return null;
            f += Time.deltaTime;
        }
    }
}
