/*
 * Each LateUpdate re-reads both extents from their anchors, when both anchors of a pair are set,
 * as world offsets from this transform. In play mode it then decays momentum and feeds it through
 * ScrollBy. On soft axes it eases the target back inside the bounds, and it snaps toward pages
 * when pagination is on. Hard axes are clamped on every update. The PostPopulate methods set the
 * content extents from a measured size instead of from anchors.
 */
using UnityEngine;


/*
 * ScrollArea
 * A scroll area is defined by calculating the extents between two anchor points
 * relative to our position. The extents are then compared against the child extents
 * in local space in order to constrain its position or allow it to scroll in x & y.
 * 
 * It also keeps track of its own momentum and will keep scrolling for a period of time after ScrollBy has been called.
 *
*/
//executeInEditMode allows for editor updates.
[ExecuteInEditMode]
public class ScrollArea : MonoBehaviour
{
    public Vector3 movement = Vector3.zero;
    /// <summary>
    /// When true, momentum, soft easing and pagination are skipped. Hard clamping still applies.
    /// </summary>
    public bool isAnchored;
    public Transform target;
    public bool lockX = true;
    public bool lockY = false;
    public bool softX;
    public bool softY = true;
    public bool paginateY = false;
    public bool paginateX = false;
    public Transform boundsAnchorTL;
    public Transform boundsAnchorBR;
    public Rect boundExtents = new Rect();

    public Transform contentAnchorTL;
    public Transform contentAnchorBR;
    public Rect contentExtents = new Rect();

    public bool debug = true;
    public float momentumX = 0.0f;
    public float momentumY = 0.0f;
    /// <summary>
    /// Fraction of the remaining distance closed per easing step, scaled by deltaTime * 30. At 30
    /// fps that is 25% per frame.
    /// </summary>
    private float smoothing = 0.25f;
    /// <summary>
    /// At 30 fps, momentum is multiplied by 0.75 each frame.
    /// </summary>
    private float momentumReduction = .25f;

    Vector3 targetLocalPosition
    {
        get
        {
            return target.transform.localPosition;
        }
    }

    Vector3 targetWorldPosition
    {
        get
        {
            return target.transform.position;
        }
    }

    float lastLocalX;
    float xPos;
    float offsetDiffY;

    public void PostPopulateX(float xPos)
    {
        this.xPos = xPos;
        // The first LateUpdate refreshes the bounds before they are compared. The last one applies
        // clamping at the new scroll position. If content anchors are set, that last call replaces
        // these content values with ones read from the anchors.
        LateUpdate();
        // xPos is in local units and is scaled to world units. Content is never narrower than the
        // bounds once this block has run.
        contentExtents.width = xPos * transform.lossyScale.x;
        if (contentExtents.width < boundExtents.width)
        {
            contentExtents.xMin = -(boundExtents.width - contentExtents.width) / 2f;
            contentExtents.width = boundExtents.width;
        }
        contentExtents.height = boundExtents.height;
        contentExtents.x = 0.0f;
        contentExtents.y = boundExtents.y;

        ScrollToPos(0.0f);
        LateUpdate();
    }

     public void PostPopulateY(float yPos)
    {
        PostPopulateY(yPos, true);
    }

    public void PostPopulateY(float yPos, bool isAutoScroll)
    {
     
        // Refreshes the bounds first, so the content height is compared with current values.
        LateUpdate();
        contentExtents.width = boundExtents.width;
        // yPos grows negative as content extends downward. For example, yPos -20 at a scale of 0.5
        // gives a height of 10.
        contentExtents.height = -yPos  * transform.lossyScale.y;
        if (contentExtents.height < boundExtents.height)
        {
            contentExtents.height = boundExtents.height;
            
        }
        // The content spans from -height up to 0, so its top sits at this transform's origin.
        contentExtents.y = -contentExtents.height;
        contentExtents.x = boundExtents.x;
        // Passing false keeps the current scroll position.
        if(isAutoScroll)
        ScrollToPosY(0.0f);
    }


    public void LateUpdate()
    {
        if (boundsAnchorTL != null && boundsAnchorBR != null)
        {
            // The TL anchor gives xMin and yMax, and the BR anchor gives xMax and yMin, all in
            // world units relative to this transform.
            boundExtents.xMin = boundsAnchorTL.position.x - transform.position.x;
            boundExtents.yMin = boundsAnchorBR.position.y - transform.position.y;
            boundExtents.xMax = boundsAnchorBR.position.x - transform.position.x;
            boundExtents.yMax = boundsAnchorTL.position.y - transform.position.y;
        }
        if (contentAnchorTL != null && contentAnchorBR != null)
        {
            contentExtents.xMin = contentAnchorTL.position.x - transform.position.x;
            contentExtents.yMin = contentAnchorBR.position.y - transform.position.y;
            contentExtents.xMax = contentAnchorBR.position.x - transform.position.x;
            contentExtents.yMax = contentAnchorTL.position.y - transform.position.y;
        }

        // In edit mode only the extents update, and nothing moves.
        if (!Application.isPlaying)
            return;

        if (!isAnchored)
        {
            // deltaTime * 30 keeps the decay close to the 30 fps rate. At 60 fps, for example, the
            // factor is 0.875 per frame.
            momentumX *= (1f - momentumReduction * Time.deltaTime * 30f);
            momentumY *= (1f - momentumReduction * Time.deltaTime * 30f);
            ScrollBy(momentumX, momentumY);

            //smooth scroll
            if (softY)
            {
                // Extents are divided by lossyScale to compare them with the target's local
                // position. This fires when the content's bottom sits above the bounds' bottom,
                // and eases the target toward alignment.
                if (targetLocalPosition.y + (contentExtents.yMin / transform.lossyScale.y) > (boundExtents.yMin / transform.lossyScale.y))
                    target.transform.localPosition -= ((target.transform.localPosition - new Vector3(targetLocalPosition.x, boundExtents.yMin / transform.lossyScale.y - contentExtents.yMin / transform.lossyScale.y, targetLocalPosition.z)) * smoothing * Time.deltaTime * 30f);
                // This fires when the content's top sits below the bounds' top. With content
                // shorter than the bounds, both checks can run in one frame, the second using the
                // already moved position.
                if (targetLocalPosition.y + (contentExtents.yMax / transform.lossyScale.y) < (boundExtents.yMax / transform.lossyScale.y))
                    target.transform.localPosition -= ((target.transform.localPosition - new Vector3(targetLocalPosition.x, boundExtents.yMax / transform.lossyScale.y - contentExtents.yMax / transform.lossyScale.y, targetLocalPosition.z)) * smoothing * Time.deltaTime * 30f);
            }

            //smooth scroll
            if (softX)
            {
                //left side
                if (targetLocalPosition.x + (contentExtents.xMin / transform.lossyScale.x) > (boundExtents.xMin / transform.lossyScale.x))
                    target.transform.localPosition -= ((target.transform.localPosition - new Vector3(boundExtents.xMin / transform.lossyScale.x - contentExtents.xMin / transform.lossyScale.x, targetLocalPosition.y, targetLocalPosition.z)) * smoothing * Time.deltaTime * 30f);
                //right side
                if (targetLocalPosition.x + (contentExtents.xMax / transform.lossyScale.x) < (boundExtents.xMax / transform.lossyScale.x))
                    target.transform.localPosition -= ((target.transform.localPosition - new Vector3(boundExtents.xMax / transform.lossyScale.x - contentExtents.xMax / transform.lossyScale.x, targetLocalPosition.y, targetLocalPosition.z)) * smoothing * Time.deltaTime * 30f);
            }

            if (paginateY)
            {
                // Rounds to the nearest page. For example, a bound height of 4 and y = 5 gives
                // floor(7 / 4) = 1, and the target eases toward y = 4.
                int curPage = Mathf.FloorToInt((targetLocalPosition.y + (boundExtents.height * 0.5f))/boundExtents.height);
                // For example, a content height of 12 with bounds of 4 allows pages 0 to 3.
                int maxPages = Mathf.FloorToInt(contentExtents.height/boundExtents.height);
                curPage = Mathf.Clamp(curPage, 0, maxPages);
                target.transform.localPosition -= ((target.transform.localPosition - new Vector3(targetLocalPosition.x, boundExtents.height * curPage, targetLocalPosition.z)) * smoothing * Time.deltaTime * 30f);
            }

            if (paginateX)
            {
                
                int curPage = Mathf.FloorToInt((targetLocalPosition.x + (boundExtents.width * 0.5f))/boundExtents.width);
                // This axis subtracts one, so content 12 wide with bounds 4 wide allows pages 0 to
                // 2.
                int maxPages = Mathf.FloorToInt(contentExtents.width/boundExtents.width)-1;
                curPage = Mathf.Clamp(curPage, 0, maxPages);
                
                // Page targets lie at positive multiples of the bounds width.
                target.transform.localPosition -= ((target.transform.localPosition - new Vector3(boundExtents.width * curPage, targetLocalPosition.y, targetLocalPosition.z)) * smoothing * Time.deltaTime * 30f);
            }
        }

        //hard scroll
        if(softX == false)
        {
            //right side
            if (targetLocalPosition.x + (contentExtents.xMax / transform.lossyScale.x) < (boundExtents.xMax / transform.lossyScale.x))
                target.transform.localPosition = new Vector3(boundExtents.xMax / transform.lossyScale.x - contentExtents.xMax / transform.lossyScale.x, targetLocalPosition.y, targetLocalPosition.z);
            //left side
            if (targetLocalPosition.x + (contentExtents.xMin / transform.lossyScale.x) > (boundExtents.xMin / transform.lossyScale.x))
                target.transform.localPosition = new Vector3(boundExtents.xMin / transform.lossyScale.x - contentExtents.xMin / transform.lossyScale.x, targetLocalPosition.y, targetLocalPosition.z);
        }
        //hard scroll
        if(softY == false)
        {
            //top
            if (targetLocalPosition.y + (contentExtents.yMax / transform.lossyScale.y) < (boundExtents.yMax / transform.lossyScale.y))
                target.transform.localPosition = new Vector3(targetLocalPosition.x, boundExtents.yMax / transform.lossyScale.y - contentExtents.yMax / transform.lossyScale.y, targetLocalPosition.z);
            //bottom
            if (targetLocalPosition.y + (contentExtents.yMin / transform.lossyScale.y) > (boundExtents.yMin / transform.lossyScale.y))
                target.transform.localPosition = new Vector3(targetLocalPosition.x, boundExtents.yMin / transform.lossyScale.y - contentExtents.yMin / transform.lossyScale.y, targetLocalPosition.z);
        }
        
    }

    public void ScrollToTop()
    {
         // Aligns the content's top with the bounds' top. The extents are used as stored, with no
         // lossyScale division, so this agrees with the clamps only at a scale of 1.
         target.transform.localPosition = new Vector3(targetLocalPosition.x, boundExtents.yMax - contentExtents.yMax, targetLocalPosition.z);
    }

    public void ScrollToPos(float per)
    {
        // With per 0, x is boundExtents.xMin. For example, bounds of -5 to 5 and a content xMax of
        // 15 give x = -15 at per 1.
        target.transform.localPosition = new Vector3(boundExtents.xMin + (boundExtents.xMax - contentExtents.xMax) * per, targetLocalPosition.y, targetLocalPosition.z);
    }

    public void ScrollToPosY(float per)
    {
        // With per 0, y is boundExtents.yMax, and per moves it by the difference of the two top
        // edges.
        target.transform.localPosition = new Vector3(targetLocalPosition.x,  boundExtents.yMax + (boundExtents.yMax - contentExtents.yMax) * per, targetLocalPosition.z);
    }

    public void ScrollBy(float x, float y, float momentumX, float momentumY)
    {
        // The momentum stored here keeps scrolling in later LateUpdates unless isAnchored is set.
        this.momentumX = momentumX;
        this.momentumY = momentumY;
        ScrollBy(x, y);
    }

    public void ScrollBy(float x, float y)
    {
        // Moves in world space, and locked axes drop their input. Hard axes are then clamped
        // before returning. On x the left check runs last, so when content is narrower than the
        // bounds, left alignment wins.
        target.transform.position += new Vector3(lockX ? 0.0f : x, lockY ? 0.0f : y, 0.0f);

        //hard scroll
        if (softX == false)
        {
            //right side
            if (targetLocalPosition.x + (contentExtents.xMax / transform.lossyScale.x) < (boundExtents.xMax / transform.lossyScale.x))
                target.transform.localPosition = new Vector3(boundExtents.xMax / transform.lossyScale.x - contentExtents.xMax / transform.lossyScale.x, targetLocalPosition.y, targetLocalPosition.z);
            //left side
            if (targetLocalPosition.x + (contentExtents.xMin / transform.lossyScale.x) > (boundExtents.xMin / transform.lossyScale.x))
                target.transform.localPosition = new Vector3(boundExtents.xMin / transform.lossyScale.x - contentExtents.xMin / transform.lossyScale.x, targetLocalPosition.y, targetLocalPosition.z);
        }

        // The bottom check runs after the top one, so when content is shorter than the bounds,
        // bottom alignment wins.
        if (softY == false)
        {
            //top
            if (targetLocalPosition.y + (contentExtents.yMax / transform.lossyScale.y) < (boundExtents.yMax / transform.lossyScale.y))
                target.transform.localPosition = new Vector3(targetLocalPosition.x, boundExtents.yMax / transform.lossyScale.y - contentExtents.yMax / transform.lossyScale.y, targetLocalPosition.z);
            //bottom
            if (targetLocalPosition.y + (contentExtents.yMin / transform.lossyScale.y) > (boundExtents.yMin / transform.lossyScale.y))
                target.transform.localPosition = new Vector3(targetLocalPosition.x, boundExtents.yMin / transform.lossyScale.y - contentExtents.yMin / transform.lossyScale.y, targetLocalPosition.z);
        }

    }

    public void ScrollToVertical()
    {
        // Puts the content's bottom on the bounds' bottom, in scaled local units.
        target.transform.localPosition = new Vector3(targetLocalPosition.x, boundExtents.yMin / transform.lossyScale.y - contentExtents.yMin / transform.lossyScale.y, targetLocalPosition.z);
    }

    void Update()
    {
        // The bounds are drawn in red around this transform, and the content in blue around the
        // target's world position. Both use the unscaled world extents.
        if (!debug)
            return;

        Color boundColor = new Color(1, 0, 0, 1);
        Debug.DrawLine(transform.position + new Vector3(boundExtents.xMin, boundExtents.yMin, 0), transform.position + new Vector3(boundExtents.xMax, boundExtents.yMin, 0), boundColor);
        Debug.DrawLine(transform.position + new Vector3(boundExtents.xMax, boundExtents.yMin, 0), transform.position + new Vector3(boundExtents.xMax, boundExtents.yMax, 0), boundColor);
        Debug.DrawLine(transform.position + new Vector3(boundExtents.xMax, boundExtents.yMax, 0), transform.position + new Vector3(boundExtents.xMin, boundExtents.yMax, 0), boundColor);
        Debug.DrawLine(transform.position + new Vector3(boundExtents.xMin, boundExtents.yMax, 0), transform.position + new Vector3(boundExtents.xMin, boundExtents.yMin, 0), boundColor);

        Color contentColor = new Color(0, 0, 1, 1);
        Debug.DrawLine(targetWorldPosition + new Vector3(contentExtents.xMin, contentExtents.yMin, 0), targetWorldPosition + new Vector3(contentExtents.xMax, contentExtents.yMin, 0), contentColor);
        Debug.DrawLine(targetWorldPosition + new Vector3(contentExtents.xMax, contentExtents.yMin, 0), targetWorldPosition + new Vector3(contentExtents.xMax, contentExtents.yMax, 0), contentColor);
        Debug.DrawLine(targetWorldPosition + new Vector3(contentExtents.xMax, contentExtents.yMax, 0), targetWorldPosition + new Vector3(contentExtents.xMin, contentExtents.yMax, 0), contentColor);
        Debug.DrawLine(targetWorldPosition + new Vector3(contentExtents.xMin, contentExtents.yMax, 0), targetWorldPosition + new Vector3(contentExtents.xMin, contentExtents.yMin, 0), contentColor);
    }
}
