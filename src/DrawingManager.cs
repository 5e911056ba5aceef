/*
 * Turns mouse drags into physics bodies: each press clones the path prefab, samples pointer
 * positions into a visible line, and grows an edge collider or a thickened polygon outline as the
 * stroke goes on. On release it simplifies the points, rebuilds the outline, sets mass and centre
 * of mass, and makes the body dynamic unless fixedPosition is set. The pointer object is pulled
 * toward the mouse by a TargetJoint2D in FixedUpdate, and in the Cut_After_Collision mode a
 * raycast at it stops the collider from growing once it touches something. StartPrefab must run on
 * the press before DrawVisibleLine or the release branch, since they share the clone, the vertex
 * lists and the centre-of-mass accumulators. An eraser mode replaces drawing and destroys whatever
 * the mouse touches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DrawingManager : MonoBehaviour
{
    /// <summary>
    /// Static flag; Update sets it true on each press right before checking it, so that check
    /// always passes.
    /// </summary>
    public static bool canDraw = true;
    /// <summary>
    /// Static switch: when false, Update returns at once, so neither drawing nor erasing happens.
    /// </summary>
    public static bool drawingEnabled = true;
    [HideInInspector]
    public List<Vector2> newVerticies = new List<Vector2>();
    /// <summary>
    /// Polygon outline kept as a closed loop: one side in reverse order at the front, the other
    /// side in forward order at the back.
    /// </summary>
    List<Vector2> outlineVertices = new List<Vector2>();
    /// <summary>
    /// Every sampled pointer point, including those after a cut; DrawVisibleLine measures the
    /// sampling distance from its last entry.
    /// </summary>
    List<Vector2> sampledVertices = new List<Vector2>();
    LineRenderer pathLineRenderer;
    EdgeCollider2D pathEdgeCollider;
    PolygonCollider2D pathPolygonCollider;
    Rigidbody2D pathRigidbody;
    Color c1;
    Color c2;
    /// <summary>
    /// Index of the last sampled point, kept equal to sampledVertices.Count - 1 while drawing;
    /// reset to zero on release.
    /// </summary>
    int posCount;
    float destroyCounter;
    /// <summary>
    /// Static counter used to name clones; it is decremented when a too-short or zero-width stroke
    /// is destroyed, so that name is reused.
    /// </summary>
    public static int cloneNumber;
    /// <summary>
    /// Normal angle in radians of the current segment: the direction from the next point back to
    /// this one, plus a quarter turn.
    /// </summary>
    float colliderAngle;
    public GameObject path;
    public GameObject massCenter;
    [HideInInspector]
    public GameObject mousePointer;
    GameObject massCenterClone;
    GameObject clone;
    [HideInInspector]
    public Vector2 centerOfMass = Vector2.zero;
    int centerOfMassCount;
    RaycastHit2D hit;
    public LayerMask layerMask;
    /// <summary>
    /// Latches true once the Cut_After_Collision raycast hits during a press, and is cleared only
    /// on release.
    /// </summary>
    bool mouseHit;

    [Header("Line Settings")]
    public Color colorStart;
    public Color colorEnd;
    public PhysicsMaterial2D material;
    [Range(0f, 10f)]
    public float widthStart;
    [Range(0f, 10f)]
    public float widthEnd;
    [Range(0f, 5f)]
    public float verticesDistance;

    public bool fixedPosition;

    public bool isPermanent;
    public float lifeTime;

    public ColliderTypeChoices colliderType;

    public bool showMassCenter;
    public int massCenterPrecision;
    public bool dynamicMass;
    [Range(0f, 10f)]
    public float massScale;
    [Range(-10f, 10f)]
    public float gravityScale;

    public overlapHandlingChoices overlapHandling;

    public bool deleting;
    /// <summary>
    /// Counts releases in eraser mode; the second release ends the mode.
    /// </summary>
    int mouseUp;

    float angleBetween;
    float lastAngle;

    float cos;
    float sin;
    float tempWidth;
    float tempWidth2;
    /// <summary>
    /// Half of widthStart, taken at stroke start; the collider outline uses this constant width,
    /// while widthEnd only affects the line renderer and the pointer scale.
    /// </summary>
    float halfWidth;
    float cosxhwidth;
    float sinxhwidth;
    int lastPos;

    GameObject eraserButton;

    public Material DrawVisible;

    /// <summary>
    /// True only for a press that started a stroke through StartPrefab; it guards DrawVisibleLine
    /// and the release work.
    /// </summary>
    public bool firstDown = false;

    // Use this for initialization
    void Start()
    {
        firstDown = false;
        DrawingManager.canDraw = true;
        
        // Objects on the OnDraw layer do not collide with one another.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("OnDraw"), LayerMask.NameToLayer("OnDraw"));

        mousePointer = GameObject.Find("MousePointer");
        cloneNumber = 0;
        // These assignments replace whatever the Inspector held for these fields.
        lifeTime = 2f;
        colliderType = ColliderTypeChoices.Polygon_Collider;
        isPermanent = true;
        fixedPosition = false;
        showMassCenter = false;
        massCenterPrecision = 100;
        dynamicMass = true;
        massScale = 1f;
        gravityScale = 1f;
        pathLineRenderer = path.GetComponent<LineRenderer>();
        pathLineRenderer.useWorldSpace = false;
        pathLineRenderer.material = DrawVisible;
        pathLineRenderer.SetColors(colorStart, colorEnd);
        pathLineRenderer.SetWidth(widthStart, widthEnd);

        posCount = 0;
        eraserButton = GameObject.Find("Canvas/EraseButton");
    }

    void FixedUpdate()
    {
        // The pointer is pulled to the mouse through its joint each physics step instead of being
        // moved directly, so a solid pointer collider can be blocked by other bodies.
        mousePointer.GetComponent<TargetJoint2D>().target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    // Update is called once per frame
    void Update()
    {
        if(drawingEnabled == false) { return; }

        // Eraser mode: while the button is held, a zero-length raycast at the mouse destroys any
        // object on layerMask under it.
        if(deleting)
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                Vector2 mPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                hit = Physics2D.Raycast(mPos, Vector2.zero, Mathf.Infinity, layerMask);

                if (hit.collider != null)
                {
                    Destroy(hit.collider.gameObject);
                }
            }
            else if(Input.GetMouseButtonUp(0))
            {
                // The first release after entering eraser mode is only counted; the second turns
                // the mode off and resets the button.
                if(mouseUp > 0)
                {
                    deleting = false;

                    if (eraserButton != null)
                    {
                        eraserButton.GetComponent<EraseButton>().DisableEraser();
                    }

                    mouseUp = 0;
                }
                else
                {
                    mouseUp++;
                }
            }

            // Drawing input is ignored for the whole frame while erasing.
            return;
        }
        if(overlapHandling == overlapHandlingChoices.Cut_After_Collision)
        {
            // Raycast at the pointer's own position, not the mouse's; hit is refreshed only in
            // this mode.
            hit = Physics2D.Raycast(mousePointer.transform.position, Vector2.zero, Mathf.Infinity, layerMask);
        }

        if (Input.GetMouseButtonDown(0))
        {
            DrawingManager.canDraw = true;
            // A stroke starts only when Globals.TouchInArea is zero.
            if (DrawingManager.canDraw == true && Globals.TouchInArea == 0)
            {
                mousePointer.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (overlapHandling == overlapHandlingChoices.Cut_After_Collision)
                {
                    // The pointer collider becomes solid for the stroke so it can touch other
                    // bodies and trigger the cut; release makes it a trigger again.
                    mousePointer.GetComponent<CircleCollider2D>().isTrigger = false;
                }
                mousePointer.transform.localScale = new Vector3(widthEnd, widthEnd, widthEnd);
                firstDown = true;
                StartPrefab();
            }
            // The accumulators reset on every press, even when no stroke starts.
            centerOfMassCount = 0;
            centerOfMass = Vector2.zero;
        }
        if (Input.GetMouseButton(0))
        {
            // Once set, mouseHit stays true for the rest of the press even if the pointer moves
            // away.
            if (hit.collider != null)
            {
                mouseHit = true;
            }
            if (firstDown)
            {
                DrawVisibleLine();
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            mousePointer.GetComponent<CircleCollider2D>().isTrigger = true;

            if (firstDown)
            {
                // After a cut the release repeats the collider's last point instead of adding the
                // pointer's, so the stroke ends at the cut.
                if (colliderType == ColliderTypeChoices.Edge_Collider)
                {
                    newVerticies.Add(mouseHit ? newVerticies[newVerticies.Count - 1] : (Vector2)(mousePointer.transform.position - clone.transform.position));
                }
                else
                {
                    outlineVertices.Clear();
                    newVerticies.Add(mouseHit ? newVerticies[newVerticies.Count - 1] : (Vector2)(mousePointer.transform.position - clone.transform.position));
                }

                // Passes vertex count minus one, so the loop below covers segments 0-1 up to
                // (Count-3)-(Count-2) and skips the final one. With 5 vertices, segmentCount is 4
                // and i runs 0..2.
                CalculatesPrevCenterOfMassAndMass(newVerticies.Count - 1);

                clone.layer = LayerMask.NameToLayer("Drawing");
                clone.tag = "DynamicScribble";
                pathLineRenderer.positionCount = newVerticies.Count - 1;
                // Douglas-Peucker with tolerance 0.02 drops near-collinear points; the simplified
                // list drives both the visible line and the final polygon, while mass and centre
                // of mass above used the unsimplified vertices.
                var simplifiedVertices = LineUtilityCustom.DouglasPeucker(newVerticies, 0.02f);
                var simplifiedPositions = Array.ConvertAll<Vector2, Vector3>(simplifiedVertices.ToArray(), item => item);
                pathLineRenderer.positionCount = simplifiedPositions.Length;
                pathLineRenderer.SetPositions(simplifiedPositions);

                outlineVertices.Clear();
                // For the last point no new angle is computed, so colliderAngle still holds the
                // final segment's normal and the end is cut square to that segment.
                for (int i = 0; i < simplifiedPositions.Length; i++)
                {
                    if (i < simplifiedPositions.Length - 1)
                    {
                        lastAngle = colliderAngle;
                        colliderAngle = Mathf.Atan2(simplifiedPositions[i].y - simplifiedPositions[i + 1].y, simplifiedPositions[i].x - simplifiedPositions[i + 1].x);
                        colliderAngle = colliderAngle + (Mathf.PI / 2f);
                        if (i > 0)
                        {
                            // Unsigned angle at point i between its two segments: 180 on a
                            // straight run, smaller as the path folds back; a right-angle turn
                            // gives 90, so it gets the extra pair below.
                            angleBetween = Vector2.Angle(simplifiedPositions[i - 1] - simplifiedPositions[i], simplifiedPositions[i + 1] - simplifiedPositions[i]);
                        }
                    }

                    cosxhwidth = Mathf.Cos(colliderAngle) * halfWidth;
                    sinxhwidth = Mathf.Sin(colliderAngle) * halfWidth;

                    // At corners sharper than 135 degrees, an extra pair along the previous
                    // segment's normal is added so the outline covers the bend. Only interior
                    // points are corners.
                    if (angleBetween < 135 && i > 0 && i < simplifiedPositions.Length - 1)
                    {
                        outlineVertices.Add(new Vector2(simplifiedPositions[i].x + Mathf.Cos(lastAngle) * halfWidth, simplifiedPositions[i].y + Mathf.Sin(lastAngle) * halfWidth)); //down
                        outlineVertices.Insert(0, new Vector2(simplifiedPositions[i].x - Mathf.Cos(lastAngle) * halfWidth, simplifiedPositions[i].y - Mathf.Sin(lastAngle) * halfWidth)); //up
                    }
                    outlineVertices.Add(new Vector2(simplifiedPositions[i].x + cosxhwidth, simplifiedPositions[i].y + sinxhwidth)); //down
                    outlineVertices.Insert(0, new Vector2(simplifiedPositions[i].x - cosxhwidth, simplifiedPositions[i].y - sinxhwidth)); //up

                }
                if (colliderType != ColliderTypeChoices.Edge_Collider)
                {
                    pathPolygonCollider.points = outlineVertices.ToArray();
                    pathPolygonCollider.sharedMaterial = material;
                }
                // With dynamicMass, mass already grew by vertex count minus one; a starting mass
                // of 1 with 5 vertices becomes 5, and massScale 2 then makes it 10.
                if (dynamicMass)
                {
                    pathRigidbody.mass *= massScale;
                }
                else
                {
                    pathRigidbody.mass = massScale;
                }

                // Average of the length-weighted segment midpoints gathered by
                // CalculatesPrevCenterOfMassAndMass.
                centerOfMass /= centerOfMassCount;

                // Applied only to strokes that are kept, the same condition under which the clone
                // is destroyed below.
                if (newVerticies.Count > 2)
                {
                    if(widthStart != 0 || widthEnd != 0)
                    {
                        pathRigidbody.centerOfMass = centerOfMass;
                    }
                }

                if (showMassCenter)
                {
                    massCenterClone = Instantiate(massCenter, transform.position, Quaternion.identity);
                    massCenterClone.transform.parent = pathRigidbody.transform;
                    // This sets a world position; the clone sits at the origin, so it equals the
                    // centre of mass in local space.
                    massCenterClone.transform.position = centerOfMass;
                }

                // The body stayed kinematic while drawn; it now moves under gravityScale unless
                // fixedPosition is set.
                pathRigidbody.isKinematic = fixedPosition;

                posCount = 0;

                // A press and release without a new sample gives just two vertices, the start and
                // the release point, so that stroke is discarded.
                if (newVerticies.Count <= 2 || (widthStart == 0 && widthEnd == 0))
                {
                    cloneNumber--;
                    Destroy(clone);
                }
            }
            firstDown = false;
            mouseHit = false;
        }
    }

    /// <summary>
    /// Creates the stroke object and resets all per-stroke state; runs on each press that starts a
    /// stroke.
    /// </summary>
    void StartPrefab()
    {
        clone = Instantiate(path, mousePointer.transform.position, Quaternion.identity);
        clone.name = "Drawing" + cloneNumber;
        cloneNumber++;
        pathLineRenderer = clone.GetComponent<LineRenderer>();
        pathRigidbody = clone.GetComponent<Rigidbody2D>();
        // Kinematic while drawing, so the unfinished body neither falls nor gets pushed.
        pathRigidbody.isKinematic = true;
        pathRigidbody.gravityScale = gravityScale;
        // With the clone at the origin, pointer position minus clone position equals world
        // position, so stored vertices serve as both local and world coordinates.
        clone.transform.position = Vector3.zero;
        clone.transform.rotation = Quaternion.identity;
        pathRigidbody.centerOfMass = Vector2.zero;
        pathLineRenderer.SetColors(colorStart, colorEnd);
        pathLineRenderer.SetWidth(widthStart, widthEnd);
        halfWidth = widthStart / 2f;
        newVerticies.Clear();
        sampledVertices.Clear();
        outlineVertices.Clear();
        pathLineRenderer.SetVertexCount(1);
        pathLineRenderer.SetPosition(0, new Vector3(mousePointer.transform.position.x, mousePointer.transform.position.y, 0f));
        newVerticies.Add(mousePointer.transform.position - clone.transform.position);
        sampledVertices.Add(mousePointer.transform.position - clone.transform.position);
        // Only the chosen collider kind is left on the clone, and the matching field is cached for
        // later updates.
        if(colliderType == ColliderTypeChoices.Edge_Collider)
        {
            Destroy(clone.GetComponent<PolygonCollider2D>());
            pathEdgeCollider = clone.GetComponent<EdgeCollider2D>();
        }
        else
        {
            Destroy(clone.GetComponent<EdgeCollider2D>());
            pathPolygonCollider = clone.GetComponent<PolygonCollider2D>();
            // The outline list was just cleared, so the polygon collider starts with no points.
            pathPolygonCollider.points = outlineVertices.ToArray();
        }
    }
    void DrawVisibleLine()
    {
        // A point is sampled only after the pointer moves farther than verticesDistance from the
        // last one. posCount stays equal to sampledVertices.Count - 1.
        if (Vector2.Distance(mousePointer.transform.position, sampledVertices[posCount]) > verticesDistance)
        {
            posCount++;
            pathLineRenderer.positionCount = posCount + 1;
            pathLineRenderer.SetPosition(posCount, new Vector3(mousePointer.transform.position.x, mousePointer.transform.position.y, 0f));
            sampledVertices.Add(mousePointer.transform.position - clone.transform.position);

            // After a cut, the visible line keeps following the pointer but the collider stops; on
            // release the line is replaced by the simplified collider vertices, so the part drawn
            // after the cut disappears.
            if (!mouseHit)
            {
                newVerticies.Add(mousePointer.transform.position - clone.transform.position);
                if (colliderType == ColliderTypeChoices.Edge_Collider)
                {
                    // Edge collider points are assigned only once there are at least three
                    // vertices.
                    if (newVerticies.Count > 2)
                    {
                        pathEdgeCollider.points = newVerticies.ToArray();
                    }
                    pathEdgeCollider.sharedMaterial = material;
                }
                else
                {
                    // The whole outline is rebuilt on each sample, so its cost grows with stroke
                    // length.
                    outlineVertices.Clear();
                    for (int i = 0; i < newVerticies.Count - 1; i++)
                    {
                        colliderAngle = Mathf.Atan2(newVerticies[i].y - newVerticies[i + 1].y, newVerticies[i].x - newVerticies[i + 1].x);
                        colliderAngle = colliderAngle + (Mathf.PI / 2f);

                        cosxhwidth = Mathf.Cos(colliderAngle) * halfWidth;
                        sinxhwidth = Mathf.Sin(colliderAngle) * halfWidth;

                        outlineVertices.Add(new Vector2(newVerticies[i].x + cosxhwidth, newVerticies[i].y + sinxhwidth)); //down
                        outlineVertices.Insert(0, new Vector2(newVerticies[i].x - cosxhwidth, newVerticies[i].y - sinxhwidth)); //up
                    }
                    // The end point reuses the last segment's offsets still held in cosxhwidth and
                    // sinxhwidth from the loop.
                    lastPos = newVerticies.Count - 1;
                    outlineVertices.Add(new Vector2(newVerticies[lastPos].x + cosxhwidth, newVerticies[lastPos].y + sinxhwidth)); //down
                    outlineVertices.Insert(0, new Vector2(newVerticies[lastPos].x - cosxhwidth, newVerticies[lastPos].y - sinxhwidth)); //up
                    pathPolygonCollider.points = outlineVertices.ToArray();
                    pathPolygonCollider.sharedMaterial = material;
                }
            }
        }
    }

    /// <summary>
    /// Weights each segment's midpoint by its length: the inner loop adds the midpoint floor(length
    /// × massCenterPrecision) + 1 times. A 0.5-long segment at precision 100 adds it 51 times; a
    /// 0.01-long one adds it twice. Sums stay in centerOfMass and centerOfMassCount until Update
    /// divides them.
    /// </summary>
    void CalculatesPrevCenterOfMassAndMass(float segmentCount)
    {
        for (int i = 0; i <= (segmentCount - 2); i++)
        {
            float dist = Vector2.Distance(newVerticies[i], newVerticies[i + 1]) * massCenterPrecision;
            for (int j = 0; j <= dist; j++)
            {
                centerOfMass += Vector2.Lerp(newVerticies[i], newVerticies[i + 1], 0.5f);
                centerOfMassCount++;
            }
        }
        // Mass grows by segmentCount, the vertex count minus one, only for strokes of more than
        // two vertices.
        if (dynamicMass && newVerticies.Count > 2)
        {
            pathRigidbody.mass += segmentCount;
        }
    }

}
