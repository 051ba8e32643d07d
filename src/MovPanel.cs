/*
 * Slides movingPanel between the positions of upPanel and downPanel. MoveMenu starts a move,
 * Update eases the panel there with SmoothDamp, and each finished move reverses the direction of
 * the next one.
 */
using UnityEngine;

public class MovPanel : MonoBehaviour
{
    public Transform movingPanel;
    public Transform upPanel;
    public Transform downPanel;
    private Vector3 velocity = Vector3.zero;
    private bool moving;
    private bool upMove;
    /// <summary>
    /// Blocks MoveMenu while a move is in progress.
    /// </summary>
    private bool availableChange;
    private float smoothTime;

    void Start()
    {
        movingPanel.transform.position = upPanel.transform.position;

        moving = false;
        upMove = false;
        availableChange = true;
        smoothTime = 0.1f;
    }

    void Update()
    {
        if (moving)
        {
            Vector3 movement = downPanel.transform.position;

            if (upMove)
            {
                movement = upPanel.transform.position;
            }

            movingPanel.transform.position = Vector3.SmoothDamp(movingPanel.transform.position, movement, ref velocity, smoothTime);

            // Within 0.1 units the move ends and upMove flips so the next call heads back. The
            // first move goes down, since the panel starts at upPanel.
            if (Vector3.Distance(movingPanel.transform.position, movement) < 0.1f)
            {
                moving = false;
                upMove = !upMove;
                availableChange = true;
            }
        }
    }

    public void MoveMenu()
    {
        if (availableChange)
        {
            moving = true;
            availableChange = false;
        }
    }

}
