/*
 * Keeps the set of waypoints a route may start from, with duplicate-free adding, membership
 * checks, start selection and a readable list of their names.
 */
using UnityEngine;
using System.Collections.Generic;

// For managing certain racing path
public class WaypointRoute : MonoBehaviour
{
    public List<Waypoint> startWaypoints;

    public Waypoint GetStartingWaypoint(int waypointID = -1)
    {
        // A negative id picks a random start; a too-large id is clamped to the last entry, so 5
        // with three starts gives 2. An empty list yields index -1, which throws.
        int index = (waypointID < 0) ? Random.Range(0, startWaypoints.Count) : waypointID;
        index = (index >= startWaypoints.Count) ? (startWaypoints.Count - 1) : index;
        return startWaypoints[index];
    }

    private void EnsureStartWaypoints()
    {
        if (startWaypoints == null)
            startWaypoints = new List<Waypoint>();
    }

    public void AddStartWaypoint(Waypoint waypoint)
    {
        EnsureStartWaypoints();
        if (startWaypoints.Contains(waypoint) == false)
            startWaypoints.Add(waypoint);
    }

    public bool Contains(Waypoint waypoint)
    {
        if (startWaypoints == null)
            return false;
        return startWaypoints.Contains(waypoint);
    }

    public string WaypointsToString()
    {
        string result = string.Empty;

        for (int i = 0; i < startWaypoints.Count; i++)
        {
            if (i == 0)
                result = startWaypoints[i].name;
            else
                result += ", " + startWaypoints[i].name;
        }

        // Strips the name prefix, so "Waypoint_3, Waypoint_7" becomes "3, 7".
        result = result.Replace("Waypoint_", string.Empty);

        return result;
    }

    public bool IsStartingWaypoint(Waypoint waypoint)
    {
        // Unlike Contains, this requires startWaypoints to be non-null.
        return startWaypoints.Contains(waypoint);
    }
}
