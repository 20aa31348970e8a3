/*
 * Drives a traffic car along a chain of waypoints, moving it each frame along a curve from the
 * previous to the next waypoint at a speed kept even by segment length, then choosing the
 * following waypoint on arrival and handing the car back to the RouteController when the route
 * ends. Touching the player's trigger recolours and blinks the car once. A hit from a player,
 * enemy or civil car stops path following and turns the car into a physics body, which shrinks and
 * is destroyed once it has come to rest at least 1.5 seconds later. SetStartWaypoint must run
 * before Update, which uses the audioSource it assigns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaypointCarFollow : SimpleCar
{
    /// <summary>
    /// Start of the current segment; null until the car first reaches a waypoint, and while null
    /// the car is not moved along a curve.
    /// </summary>
    private Waypoint prevWaypoint;

    private Waypoint nextWaypoint;
    public float actualCarSpeed;
    public float slowCarSpeed = 1f;
    public ScaleObject scaler;
    public ParticleSystem particleBurst;
    public ParticleSystem smokeParticles;

    [HideInInspector]
    public RouteController routeController;

    [HideInInspector]
    public int trafficID;

    /// <summary>
    /// Curve parameter on the current segment, from 0 at prevWaypoint toward 1 at nextWaypoint;
    /// reset to 0 on each arrival.
    /// </summary>
    private float curveT = 0f;
    /// <summary>
    /// Set through the out parameter of GetNextWaypoint and used to pick the handle on prevWaypoint
    /// for the branch taken.
    /// </summary>
    private int branchIndex;

    private Rigidbody myRigidbody;
    private float derailTimer;
    private float leanAngle;
    private float currentSteerAngle;
    /// <summary>
    /// Holds at most the last three positions, so GetVelocity averages the two most recent steps.
    /// </summary>
    private List<Vector3> posHistory = new List<Vector3>();
    private Vector3 lastForward = Vector3.zero;
    /// <summary>
    /// Up to four most recently reached waypoints, passed to GetNextWaypoint when the next one is
    /// chosen.
    /// </summary>
    private List<Waypoint> lastWaypointsList;
    /// <summary>
    /// Cleared by a crash or by RemoveCar, which moves Update from path following to the crash
    /// branch.
    /// </summary>
    private bool runUpdate = true;

    private AudioSource audioSource;
    private BoxCollider trigger;
    private bool shouldDie = false;
    private float originalLight;
    private BoxCollider myCollider;

    void Awake()
    {
        BaseAwake();

        myRigidbody = GetComponent<Rigidbody>();
        lastWaypointsList = new List<Waypoint>();

        myCachedRenderers = myGraphicsParent.GetComponentsInChildren<MeshRenderer>(true);
        // The keyword is enabled on the shared material, so it reaches every renderer that shares
        // that material, not just this car.
        myCachedRenderers[0].sharedMaterial.EnableKeyword("SHADOWRT_ON");
        for (int i = 0; i < myCachedRenderers.Length; i++)
        {
            // _Lerp starts at 1 on each renderer's own material; ColorizeCoroutine later takes it
            // down to 0.
            myCachedRenderers[i].material.SetFloat("_Lerp", 1f);
        }
        // Read from the first renderer only and written back to all of them when BlinkUpdate
        // finishes.
        originalLight = myCachedRenderers[0].material.GetFloat("_LightAtten");

        SwitchGraphicsTransforms(myGraphicsParent.transform);
        trigger = GetComponentInChildren<BoxCollider>();

        float colliderUpgradeCoef = Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.cisternColliderUpgrade);
        // The trigger grows by the upgrade coefficient; a coefficient of 0.5 makes it 1.5 times
        // its size, and 0 leaves it unchanged.
        trigger.size = trigger.size + trigger.size * colliderUpgradeCoef;

        myCollider = GetComponent<BoxCollider>();
    }

    private void SwitchGraphicsTransforms(Transform graphicsParent)
    {
        myLeanPivot = graphicsParent.FindChild("Pivot");
        wheelFLPivot = graphicsParent.FindChild("WheelFLPivot");
        wheelFRPivot = graphicsParent.FindChild("WheelFRPivot");
        wheelsRear = graphicsParent.FindChild("WheelsRear");

        wheelFL = wheelFLPivot.FindChild("WheelFL");
        wheelFR = wheelFRPivot.FindChild("WheelFR");
    }

    /// <summary>
    /// Places the car on the waypoint at ground height and faces it toward the following waypoint;
    /// this sets branchIndex, which selects the curve handle once the car is moving.
    /// </summary>
    public void SetStartWaypoint(Waypoint waypoint)
    {
        nextWaypoint = waypoint;

        Vector3 nextPosition = nextWaypoint.GetPosition();
        // The car sits at ground height; the arrival check measures full 3D distance to the
        // waypoint.
        nextPosition.y = 0f;
        myTransform.position = nextPosition;
        // A null history is passed here, and branchIndex is set for the first segment.
        Vector3 lookTarget = nextWaypoint.GetNextWaypoint(out branchIndex, null).GetPosition();
        // The target is levelled to the car's height so the car only turns about the vertical
        // axis.
        myTransform.LookAt(new Vector3(lookTarget.x, myTransform.position.y, lookTarget.z));


        StartParticles();

        audioSource = GetComponent<AudioSource>();
        audioSource.clip = Singleton<MusicManager>.Instance.GetSound (MusicManager.SoundType.CivilTrashEngine).audioClip;
        audioSource.volume = Singleton<MusicManager>.Instance.GetSound (MusicManager.SoundType.CivilTrashEngine).volume;
        audioSource.loop = true;
        audioSource.Play();

        curveT = 0f;
    }

    void Update()
    {
        BaseUpdate();
        audioSource.mute = GameController.isPaused;
        if (GameController.isPaused || !Singleton<GameController>.Instance.CanSteer)
        {
            return;
        }

        if (runUpdate)
        {
            if (nextWaypoint != null)
            {
                Vector3 lookTarget = nextWaypoint.GetPosition();
                Vector3 diff = lookTarget - myTransform.position;
                Vector3 nextDir = Vector3.zero;
                if (nextWaypoint.nextWaypoints != null && nextWaypoint.nextWaypoints.Count > 0)
                {
                    nextDir = nextWaypoint.nextWaypoints[0].GetPosition() - lookTarget;
                }
                // The car slows when the waypoint ahead and the one after it are both within 2
                // units, that is, where waypoints lie close together. The 5 times deltaTime factor
                // closes about 10% of the speed gap per frame at deltaTime 0.02.
                if (nextDir != Vector3.zero && diff.magnitude < 2f && nextDir.magnitude < 2f)
                {
                    actualCarSpeed = Mathf.Lerp(actualCarSpeed, slowCarSpeed, Time.deltaTime * 5f);
                }
                else
                {
                    actualCarSpeed = Mathf.Lerp(actualCarSpeed, carSpeed, Time.deltaTime * 5f);
                }

                Vector3 direction = Vector3.zero;
                // With no previous waypoint the car is not moved. After SetStartWaypoint it
                // already sits on the waypoint, so if that waypoint lies within 0.3 of ground
                // height the arrival check below passes at once and sets the first real segment.
                if (prevWaypoint != null)
                {
                    // Position comes from the curve through this segment's handle at curveT, and
                    // direction is the heading used for facing below.
                    myTransform.position = prevWaypoint.GetNextPosition(curveT, prevWaypoint.handles[branchIndex].position, lookTarget, out direction);
                    float realDistance = 0f;
                    Vector3 stepDirection = Vector3.zero;
                    Vector3 prevPosition = prevWaypoint.GetNextPosition(0f, prevWaypoint.handles[branchIndex].position, lookTarget, out stepDirection);
                    // Estimates the segment length from ten chords at t = 0.1 steps, so curveT
                    // advances by distance rather than by curve parameter and speed stays even
                    // along the curve.
                    for (int i = 1; i <= 10; i++)
                    {
                        float t = 0.1f * i;
                        Vector3 newPosition = prevWaypoint.GetNextPosition(t, prevWaypoint.handles[branchIndex].position, lookTarget, out stepDirection);
                        realDistance += Vector3.Distance(prevPosition, newPosition);
                        prevPosition = newPosition;
                    }
                    // Example: a segment 5 long at actualCarSpeed 10 and deltaTime 0.02 adds 0.04 to
                    // curveT each frame.
                    curveT += Time.deltaTime / realDistance * actualCarSpeed;
                }

                Quaternion startRotation = myTransform.rotation;
                // The look point is 0.1 along the curve heading at the car's own height, so facing
                // changes only in yaw; the Lerp then turns about 10% of the way per frame at
                // deltaTime 0.02.
                myTransform.LookAt(new Vector3(myTransform.position.x + direction.x * 0.1f, myTransform.position.y, myTransform.position.z + direction.z * 0.1f));
                Quaternion resultRotation = myTransform.rotation;
                myTransform.rotation = Quaternion.Lerp(startRotation, resultRotation, Time.deltaTime * 5f);

                // Within 0.3 units of the waypoint counts as arrival; curveT restarts for the
                // new segment.
                if ((myTransform.position - nextWaypoint.GetPosition()).magnitude < 0.3f)
                {
                    curveT = 0f;
                    AddLastWaypoint(nextWaypoint);
                    // The recent-waypoint list is updated before the next waypoint is chosen, so
                    // the one just reached is included.
                    Waypoint nextNextWaypoint = nextWaypoint.GetNextWaypoint(out branchIndex, lastWaypointsList);
                    if (nextNextWaypoint != null)
                    {
                        prevWaypoint = nextWaypoint;
                        nextWaypoint = nextNextWaypoint;
                    }
                    else
                    {
                        // The route has no continuation: the car goes to limbo and the
                        // RouteController is asked for new traffic.
                        RemoveCar();
                        routeController.PoolNewTraffic(false);
                    }
                }
            }
            else
            {
                // RemoveCar clears runUpdate, so this branch runs only once.
                RemoveCar();
            }

            BaseUpdateGrid();

            // The last frame's forward in local space gives the turn side: the sign of its x
            // decides the lean direction, and the angle between the two forwards sets its size.
            // Example: a 2 degree turn at speed 10 and deltaTime 0.02 gives a lean of magnitude
            // 0.4 before clamping to maxLeanAngle.
            Vector3 projectedLookAt = myTransform.InverseTransformPoint(myTransform.position + lastForward * 10f);
            leanAngle = Mathf.Clamp(Vector3.Angle(myTransform.forward, lastForward) * -1f * Mathf.Sign(projectedLookAt.x) * GetVelocity().magnitude * Time.deltaTime, -maxLeanAngle, maxLeanAngle);
            myLeanPivot.localRotation = Quaternion.Euler(0f, 0f, leanAngle);

            // History and lastForward are updated after the lean, so the lean compares against the
            // previous frame.
            posHistory.Add(myTransform.position);
            if (posHistory.Count > 3)
            {
                posHistory.RemoveAt(0);
            }
            lastForward = myTransform.forward;

            UpdateWheels();
        }
        else if (!myRigidbody.isKinematic)
        {
            // The first 1.5 seconds after a crash are skipped so the body is not judged at rest
            // before it has been pushed.
            if (derailTimer < 1.5f)
            {
                derailTimer += Time.deltaTime;
                return;
            }
            // shouldDie ensures the teardown runs once. The smoke is detached so it outlives the
            // car, which is destroyed after 0.5 seconds while the smoke lasts 2.
            if (myRigidbody.velocity.magnitude < 0.05f && !shouldDie)
            {
                smokeParticles.enableEmission = false;
                smokeParticles.transform.parent = null;
                Destroy(smokeParticles.gameObject, 2f);
                shouldDie = true;
                scaler.Scale(true);
                Destroy(gameObject, 0.5f);
            }
        }
    }

    private void UpdateWheels()
    {
        if (wheelsRear == null)
        {
            return;
        }
        // Speed in radians-to-degrees units is degrees per second, scaled to this frame.
        float rotationSpeed = actualCarSpeed * Mathf.Rad2Deg * Time.deltaTime;
        wheelsRear.Rotate(rotationSpeed, 0f, 0f, Space.Self);
        wheelFL.Rotate(rotationSpeed, 0f, 0f);
        wheelFR.Rotate(rotationSpeed, 0f, 0f);
        // The steering eases 20% of the way toward the lean each frame; resetting the pivots
        // before rotating keeps the steer angle absolute rather than cumulative.
        currentSteerAngle = Mathf.Lerp(currentSteerAngle, leanAngle, 0.2f);
        wheelFLPivot.localRotation = Quaternion.identity;
        wheelFLPivot.Rotate(0f, currentSteerAngle, 0f, Space.Self);
        wheelFRPivot.localRotation = Quaternion.identity;
        wheelFRPivot.Rotate(0f, currentSteerAngle, 0f, Space.Self);
    }

    private void AddLastWaypoint(Waypoint waypoint)
    {
        lastWaypointsList.Add(waypoint);
        if (lastWaypointsList.Count > 4)
        {
            lastWaypointsList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns the mean step between the stored positions, per second; fewer than two positions give
    /// zero.
    /// </summary>
    public Vector3 GetVelocity()
    {
        Vector3 result = Vector3.zero;
        if (posHistory.Count > 1)
        {
            for (int i = 1; i < posHistory.Count; i++)
            {
                result += posHistory[i] - posHistory[i - 1];
            }
            // Example: stored x positions 0, 1 and 2 with deltaTime 0.02 give a sum of 2 divided
            // by 2 times 0.02, so 50 per second. Every stored step is assumed to have taken the
            // current deltaTime.
            result /= (posHistory.Count - 1) * Time.deltaTime;
        }
        return result;
    }

    public void StopUpdate()
    {
        runUpdate = false;
    }

    public void StartUpdate()
    {
        runUpdate = true;
    }

    /// <summary>
    /// The base removal runs first, then the car is handed to the route's limbo and path following
    /// stops.
    /// </summary>
    public override void RemoveCar()
    {
        base.RemoveCar();
        routeController.PushToTrafficLimbo(this);
        StopUpdate();
    }

    private void CollisionWithPlayer()
    {
        // particlesFriendly makes the recolour and blink happen only on the first touch.
        if (!particlesFriendly)
        {
            SetParticlesFriendly();

            Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.CivilColorize);
            StartCoroutine(ColorizeCoroutine());
            StartCoroutine(BlinkUpdate());
            particleBurst.Emit(1);
        }
    }

    /// <summary>
    /// _Lerp falls from 1 toward 0 by 3 times deltaTime per step, over about a third of a second,
    /// and is set to exactly 0 at the end.
    /// </summary>
    IEnumerator ColorizeCoroutine()
    {
        float t = 0f;
        while(true)
        {
            if(t >= 1f)
            {
                for (int i = 0; i < myCachedRenderers.Length; i++)
                {
                    myCachedRenderers[i].material.SetFloat("_Lerp", 0f);
                }
                break;
            }
            for (int i = 0; i < myCachedRenderers.Length; i++)
            {
                myCachedRenderers[i].material.SetFloat("_Lerp", 1f - t);
            }

            t += Time.deltaTime * 3f;
            yield return new WaitForSeconds (Time.deltaTime);
        }
    }

    /// <summary>
    /// After 0.3 seconds, ten writes 0.2 seconds apart switch between 0.8 and the original light,
    /// starting with 0.8; the original value is written again at the end.
    /// </summary>
    IEnumerator BlinkUpdate()
    {
        int count = 0;
        bool showOriginal = false;
        yield return new WaitForSeconds (0.3f);
        while (count++ < 10)
        {
            for (int i = 0; i < myCachedRenderers.Length; i++)
            {
                myCachedRenderers[i].material.SetFloat("_LightAtten", showOriginal ? originalLight : 0.8f);
            }
            showOriginal = !showOriginal;
            yield return new WaitForSeconds (0.2f);
        }
        for (int i = 0; i < myCachedRenderers.Length; i++)
        {
            myCachedRenderers[i].material.SetFloat("_LightAtten", originalLight);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
            CollisionWithPlayer();
    }

    void OnCollisionEnter(Collision collision)
    {
        // Path following stops, smoke starts and the body becomes dynamic, pushed with force 250
        // against the first contact's normal at its point. This relies on the collision reporting
        // at least one contact.
        if (collision.collider.gameObject.CompareTag("Player") || collision.collider.gameObject.CompareTag("Enemy") || collision.collider.gameObject.CompareTag("Civil"))
        {
            runUpdate = false;
            StopParticles();
            smokeParticles.enableEmission = true;
            myRigidbody.isKinematic = false;
            myRigidbody.AddForceAtPosition(-collision.contacts[0].normal * 250f, collision.contacts[0].point);
        }
    }

    /// <summary>
    /// Clears the route state, so a later SetStartWaypoint starts with no history and no previous
    /// waypoint.
    /// </summary>
    public void ResetWaypointData()
    {
        lastWaypointsList.Clear();
        prevWaypoint = null;
        nextWaypoint = null;
        curveT = 0f;
    }
}
