/*
 * Makes each waypoint a node in a directed graph with forward links, back links and one Bezier
 * control handle per forward link. AddNextWaypoint appends a link, rebuilds the handles and
 * registers the back link on the target. GetNextWaypoint picks a random forward link and returns
 * its index, which also selects the matching handle. GetNextPosition then samples the curve from
 * this waypoint toward the chosen target. Awake must run before GetPosition or GetNextPosition,
 * since both read the cached transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class Waypoint : MonoBehaviour
{
    private Transform myTransform;

    public List<Waypoint> previousWaypoints;
    public List<Waypoint> nextWaypoints;

    public static float gizmoSize = 1.0f;

    public static bool showWaypointLabel;

    public static bool showAllRoutes;

    public List<Transform> handles;

    /// <summary>
    /// Rebuilds handles so that handles[i] always belongs to nextWaypoints[i]. A handle that
    /// already exists at the same index is reused, and a missing or destroyed one is replaced.
    /// Handles beyond the new count are left out of the list.
    /// </summary>
    private void GenerateHandles()
    {
        List<Transform> oldHandles = handles;
        handles = new List<Transform>();
        for (int i = 0; nextWaypoints != null && i < nextWaypoints.Count; ++i)
        {
            Transform handle = null;
            if (oldHandles != null && i < oldHandles.Count && oldHandles[i] != null)
            {
                handle = oldHandles[i];
            }
            else
            {
                handle = new GameObject("Handle").transform;
                handle.parent = this.transform;
                var toNext = nextWaypoints[i].transform.position - this.transform.position;
                // A new handle starts at the midpoint of the link; this at (0,0,0) and next at
                // (10,0,4) gives (5,0,2).
                handle.position = this.transform.position + toNext * 0.5f;
                WaypointBezierGizmo gizmo = handle.gameObject.AddComponent<WaypointBezierGizmo>();
                gizmo.gizmoType = WaypointBezierGizmo.GizmoType.Cube;
                gizmo.gizmoSize = Vector3.one * 0.5f;
                gizmo.gizmoColor = Color.red;
            }
            handles.Add(handle);
        }
    }

    void Awake()
    {
        myTransform = transform;
    }

    public Vector3 GetPosition()
    {
        // Height is dropped so that positions compare on the XZ plane only.
        return new Vector3(myTransform.position.x, 0, myTransform.position.z);
    }

    public void AddNextWaypoint(Waypoint waypoint)
    {
        if (nextWaypoints == null)
            InitWaypointList();
        // Duplicates are not checked here, unlike the back links, so the same target can appear
        // twice.
        nextWaypoints.Add(waypoint);
        // The handles are rebuilt right after the append so the new link gets a handle at the same
        // index.
        GenerateHandles();
        waypoint.AddPrevWaypoint(this);
    }

    public void AddPrevWaypoint(Waypoint waypoint)
    {
        if (previousWaypoints == null)
        {
            previousWaypoints = new List<Waypoint>();
        }
        if (previousWaypoints.Contains(waypoint) == false)
        {
            previousWaypoints.Add(waypoint);
        }
    }

    public void InitWaypointList()
    {
        nextWaypoints = new List<Waypoint>();
    }

    //Use this for getting random waypoint through List exclusion
    public Waypoint GetNextWaypoint(out int selectedIndex, List<Waypoint> exclusionList = null)
    {
        Waypoint chosen = null;
        List<Waypoint> candidates = new List<Waypoint>();
        selectedIndex = 0;

        if (exclusionList == null)
        {
            candidates = nextWaypoints;
        }
        else
        {
            for (int i = 0; i < nextWaypoints.Count; i++)
            {
                if (exclusionList.Contains(nextWaypoints[i]) == false)
                {
                    candidates.Add(nextWaypoints[i]);
                }
            }
        }

        if (nextWaypoints != null)
        {
            // The integer Random.Range excludes its upper bound. If everything was excluded,
            // Range(0,0) gives 0, the check fails and null is returned. selectedIndex indexes
            // nextWaypoints (and so handles), not the filtered list.
            int pick = Random.Range(0, candidates.Count);
            if (pick < candidates.Count)
            {
                chosen = candidates[pick];
                selectedIndex = nextWaypoints.IndexOf(chosen);
            }
        }

        return chosen;
    }

    public Vector3 GetNextPosition(float t, Vector3 ctrlPos, Vector3 dstPos, out Vector3 dir)
    {
        // Samples Bezier.Bezier2 from this waypoint through ctrlPos to dstPos at t, and again one
        // frame's delta time further on. The normalized difference is returned as dir, which is
        // the zero vector if both samples coincide.
        Vector3 currentPos = Bezier.Bezier2(myTransform.position, ctrlPos, dstPos, t, true);
        Vector3 aheadPos = Bezier.Bezier2(this.transform.position, ctrlPos, dstPos, t + Time.deltaTime, true);
        dir = (aheadPos - currentPos).normalized;

        return currentPos;
    }
}
