/*
 * Runs one rider on the scrolling track: it reads input from its Player, or drives an AIPlayer
 * from raycasts, handles lane moves, jumps and tricks, integrates gravity, resolves overlaps with
 * track colliders, and updates crash, grind, score, sound and animator state. Prepare must run
 * first, binding the player, spawning it in TrackLaneInfo and swapping in the chosen character
 * model. The owner calls UpdateMovement once per frame, which decides crashes, landings and grinds
 * by comparing this frame's contact flags with the previous frame's.
 */
using UnityEngine;


public class SteakCharacterControllerComponent : MonoBehaviour
{
    /// <summary>
    /// Hashed once; the last five are animator state names compared with shortNameHash rather than
    /// parameters.
    /// </summary>
    private static readonly int Anim_RideOffset = Animator.StringToHash("Ride_Offset");
    private static readonly int Anim_Ollie = Animator.StringToHash("Ollie");
    private static readonly int Anim_Trick = Animator.StringToHash("Trick");
    private static readonly int Anim_TrickType = Animator.StringToHash("Trick_Type");
    private static readonly int Anim_InAir = Animator.StringToHash("In_Air");
    private static readonly int Anim_IsGrinding = Animator.StringToHash("Is_Grinding");
    private static readonly int Anim_HasCrashed = Animator.StringToHash("Has_Crashed");
    private static readonly int Anim_PerformingTrick = Animator.StringToHash("Character_Trick");
    private static readonly int Anim_PerformingShoveItTrick = Animator.StringToHash("character_shove_it");
    private static readonly int Anim_PerformingHeelFlipTrick = Animator.StringToHash("character_heelflip");
    private static readonly int Anim_PerformingHardFlipTrick = Animator.StringToHash("character_hardflip");
    private static readonly int Anim_PerformingImpossibleTrick = Animator.StringToHash("character_impossible");

    private const float CrashedHeight = -7.0f;

    /// <summary>
    /// Lane N lives on physics layer 8 + N, so lane 2 uses layer 10; AllLanes, layer 12, holds
    /// colliders shared by every lane.
    /// </summary>
    public enum SceneLayer
    {
        SceneLayer_Lane0 = 8,
        SceneLayer_Lane1,
        SceneLayer_Lane2,
        SceneLayer_Lane3,
        SceneLayer_AllLanes,
    }

    private TrackLaneInfo m_laneInfo;

    public Player Player { get; private set; }
    private BoxCollider2D m_collider;
    private Animator m_animator;
    private Vector2 m_velocity;

    public GameObject CharacterModel;
    public GameObject SkateboardModel;

    public AudioClip JumpSound;
    public AudioClip JumpLandSound;
    public AudioClip TrickSound;
    public AudioClip DeathSound;
    public AudioClip ImpactSound;

    private AudioSource m_oneShotAudio;
    private AudioSource m_loopingAudio;

    private bool m_onground = false;
    private bool m_isgrinding = false;
    private bool m_hasCrashed = false;
    private bool m_hasAwardedScore = false;
    private bool m_requestedTrick = false;
    private bool m_repeatTrick = false;

    public int TrickPoints = 10;
    public int RepeatTrickPoints = 5;
    public float JumpHeight = 2.0f;
    public float LaneMovementSpeedX = 25.0f;
    public float LaneMovementSpeedZ = 40.0f;

    private TrackPosition m_trackPosition;
    /// <summary>
    /// Set while a lane move is under way; m_trackPosition keeps the old position until the move
    /// completes.
    /// </summary>
    private TrackPosition? m_targetTrackPosition;

    /// <summary>
    /// Last few requested tricks, used to pay less for a repeated trick.
    /// </summary>
    private System.Collections.Generic.List<int> m_recentTricks = new System.Collections.Generic.List<int>();

    public void Prepare(Player p, TrackLaneInfo laneInfo)
    {
        this.Player = p;

        m_laneInfo = laneInfo;

        m_onground = false;

        if (p is AIPlayer)
        {
            ((AIPlayer)p).Reset();
        }

        m_collider = GetComponent<BoxCollider2D>();

        m_animator = GetComponentInChildren<Animator>();
        // Offsets each rider's ride animation by a quarter per player index, so player 3 starts at
        // 0.75.
        m_animator.SetFloat(Anim_RideOffset, p.Index * 0.25f);

        m_velocity = Vector2.zero;

        m_trackPosition = laneInfo.SpawnPlayer(p.Index);

        var mr = this.SkateboardModel.GetComponentInChildren<MeshRenderer>();
        mr.material.SetColor("_SkateboardColor", this.Player.Colour);

        this.transform.localPosition = laneInfo.GetPosition(this.Player.Index, m_trackPosition);

        var prefabs = GM.Get<GameplayLoopManager>().CharacterModels;
        // The selected index is wrapped by the prefab count, the model is placed under the
        // placeholder's parent, and the placeholder is then destroyed.
        Instantiate<GameObject>(prefabs[p.SelectedCharacter % prefabs.Length], CharacterModel.transform.parent);
        DestroyImmediate(CharacterModel);

        var audio = GetComponents<AudioSource>();
        // The non-looping source plays one-shot effects and the looping source plays the grind
        // loop; with several of a kind, the last one found wins.
        foreach (var source in audio)
        {
            if (!source.loop)
            {
                m_oneShotAudio = source;
            }
            else
            {
                m_loopingAudio = source;
            }
        }
    }

    public bool HasCrashed()
    {
        return m_hasCrashed;
    }

    public bool IsPerformingTrick(bool forCrash)
    {
        var state = m_animator.GetCurrentAnimatorStateInfo(0);
        // With forCrash, only the first half of a trick animation counts, so landing in the second
        // half is not a crash.
        return (state.shortNameHash == Anim_PerformingTrick
            || state.shortNameHash == Anim_PerformingHeelFlipTrick
            || state.shortNameHash == Anim_PerformingShoveItTrick
            || state.shortNameHash == Anim_PerformingHardFlipTrick
            || state.shortNameHash == Anim_PerformingImpossibleTrick) && (!forCrash || state.normalizedTime < 0.5f);
    }

    public void UpdateMovement(float speed)
    {
        // AI input is computed first so this frame's movement sees it.
        if (this.Player is AIPlayer)
        {
            UpdateAI();
        }

        // Layers are taken before input may start a lane move, and the overlap mask covers both
        // the current and target lane while a move is under way.
        int oldLayer = m_trackPosition.LaneIndex + (int)SceneLayer.SceneLayer_Lane0;
        int targetLayer = m_targetTrackPosition.HasValue ? (m_targetTrackPosition.Value.LaneIndex + (int)SceneLayer.SceneLayer_Lane0) : oldLayer;

        UpdateMovementFromInput(speed);

        //gravity
        m_velocity += Physics2D.gravity * Time.deltaTime;
        this.transform.Translate(m_velocity * Time.deltaTime);


        int overlapMask = (1 << oldLayer) | (1 << targetLayer)
            | (1 << (int)SceneLayer.SceneLayer_AllLanes);
        Collider2D[] colliders =
            Physics2D.OverlapBoxAll(transform.position + new Vector3(m_collider.offset.x, m_collider.offset.y),
                m_collider.size, 0, overlapMask);
        
        // Previous flags are kept so the checks below react only to changes, such as a grind
        // starting or the first frame of a landing.
        bool wason = m_onground;
        bool wasgrinding = m_isgrinding;
        bool wascrashed = m_hasCrashed;
        bool wasAwardingScore = m_hasAwardedScore;
        int scoreBonus = 0;

        // Contact flags are rebuilt from this frame's overlaps; m_hasCrashed is never cleared
        // here, so a crash sticks.
        m_onground = false;
        m_isgrinding = false;
        m_hasAwardedScore = false;

        bool easyGrindNow = false;

        foreach (var collider in colliders)
        {
            if (collider == m_collider)
            {
                continue;
            }

            ColliderDistance2D colInfo = collider.Distance(m_collider);
            if (colInfo.isOverlapped && colInfo.isValid)
            {

                var options = collider.gameObject.GetComponent<ColliderOptionsComponent>();
                // Colliders without options, or whose options are not triggers, are solid: the
                // rider is translated along the contact normal by the overlap distance.
                if (options == null || !options.IsTrigger)
                {
                    Vector2 move = -1 * colInfo.normal * colInfo.distance;
                    transform.Translate(move);

                    // Only a contact whose normal is under 90° from up while falling counts as
                    // ground. Since gravity is added before this check, a resting rider has a
                    // small downward velocity every frame and stays grounded.
                    if (Vector2.Angle(colInfo.normal, Vector2.up) < 90 && m_velocity.y < 0)
                    {
                        m_onground = true;
                    }
                }

                // Flags from every overlapped collider are ORed together, and bonuses from all
                // awarding colliders touched this frame are summed.
                if (options != null)
                {
                    easyGrindNow |= options.EasyGrind;
                    m_isgrinding |= options.IsGrindRail;
                    m_hasCrashed |= options.IsFatal;
                    m_hasAwardedScore |= options.AwardScore;

                    if (options.AwardScore)
                    {
                        scoreBonus += options.ScoreBonus;
                    }
                }
            }
        }

        if (m_onground)
        {
            m_velocity.y = 0;

            // Touching ground during the first half of a trick is a crash.
            if (IsPerformingTrick(true))
            {
                if (!m_hasCrashed)
                {
                    m_oneShotAudio.PlayOneShot(ImpactSound);
                }
                m_hasCrashed = true;
            }
        }

        bool startedGrinding = !wasgrinding && m_isgrinding;
        // Running onto a rail from the ground crashes unless a touched collider is EasyGrind;
        // reaching a rail from the air starts the grind loop sound.
        if (wason && startedGrinding && !easyGrindNow)
        {
            if (!m_hasCrashed)
            {
                m_oneShotAudio.PlayOneShot(ImpactSound);
            }
            m_hasCrashed = true;
            m_isgrinding = false;
        }
        else if (startedGrinding)
        {
            m_loopingAudio.Play();
        }

        if (wasgrinding && !m_isgrinding)
        {
            m_loopingAudio.Stop();
        }

        if (!wason && m_onground && !m_isgrinding)
        {
            m_oneShotAudio.PlayOneShot(JumpLandSound);
        }

        Vector3 localPos = this.transform.localPosition;
        // Falling below -7 is a crash, and y is held there so the body falls no further.
        if (localPos.y < CrashedHeight)
        {
            if (!m_hasCrashed)
            {
                m_oneShotAudio.PlayOneShot(DeathSound);
            }
            m_hasCrashed = true;
            localPos.y = CrashedHeight;
            this.transform.localPosition = localPos;
        }

        m_animator.SetBool(Anim_InAir, !m_onground);
        m_animator.SetBool(Anim_IsGrinding, m_isgrinding);
        m_animator.SetBool(Anim_HasCrashed, m_hasCrashed);

        // The lane slot is released once, on the frame the crash happens.
        if (!wascrashed && m_hasCrashed)
        {
            m_laneInfo.DespawnPlayer(this.Player.Index);
        }

        // A bonus is paid only on the first frame of touching awarding colliders, and not once
        // crashed.
        if (!m_hasCrashed && !wasAwardingScore && m_hasAwardedScore)
        {
            this.Player.Score += scoreBonus;
        }
    }

    private void UpdateMovementFromInput(float speed)
    {
        // A crashed rider ignores input and is carried along +X with the track until MaxX.
        if (m_hasCrashed)
        {
            Vector3 localPos = this.transform.localPosition;
            if (localPos.x < PlayerTrackComponent.MaxX)
            {
                localPos.x += speed * Time.deltaTime;
                this.transform.localPosition = localPos;
            }

            return;
        }

        if (m_isgrinding)
        {
            // Grinding adds one point per frame, so the total depends on frame rate.
            ++this.Player.Score;
        }

        if (m_onground)
        {
            // X and Z approach the target lane position at separate rates; y is left to gravity
            // and collisions.
            Vector3 target = m_targetTrackPosition.HasValue ? m_laneInfo.GetPosition(this.Player.Index, m_targetTrackPosition.Value) : m_laneInfo.GetPosition(this.Player.Index, m_trackPosition);
            Vector3 pos = this.transform.localPosition;

            target.y = pos.y;
            Vector3 newPos = pos;
            newPos.x = Mathf.MoveTowards(pos.x, target.x, Time.deltaTime * LaneMovementSpeedX);
            newPos.z = Mathf.MoveTowards(pos.z, target.z, Time.deltaTime * LaneMovementSpeedZ);

            // On arrival the move is committed: the old position goes to FinishMoving before
            // m_trackPosition takes the target.
            if (Vector3.Distance(newPos, target) <= float.Epsilon)
            {
                this.transform.localPosition = target;

                if (m_targetTrackPosition.HasValue)
                {
                    m_laneInfo.FinishMoving(this.Player.Index, m_trackPosition);
                    m_trackPosition = m_targetTrackPosition.Value;
                    m_targetTrackPosition = null;
                }
            }
            else
            {
                this.transform.localPosition = newPos;
            }

            // Jumps and new lane moves are accepted only when no move is pending.
            if (!m_targetTrackPosition.HasValue)
            {
                if (this.Player.IsJumping())
                {
                    // Upward speed that peaks at JumpHeight: with 2 and the default gravity of
                    // -9.81 that is sqrt(39.24), about 6.26.
                    m_velocity.y = Mathf.Sqrt(2 * JumpHeight * Mathf.Abs(Physics2D.gravity.y));
                    m_animator.SetTrigger(Anim_Ollie);
                    m_oneShotAudio.PlayOneShot(JumpSound);
                }
                else
                {
                    int requestedLaneChange = this.Player.RequestedLaneChange();
                    int requestedLanePositionChange = this.Player.RequestedLanePositionChange();
                    // A lane change is tried before a change of position within the lane, and at
                    // most one move starts per frame.
                    if (requestedLaneChange != 0
                        && m_laneInfo.CanMoveLane(this.Player.Index, m_trackPosition, requestedLaneChange))
                    {
                        m_targetTrackPosition = m_laneInfo.StartMoving(this.Player.Index, m_trackPosition, requestedLaneChange, 0);
                    }
                    else if (requestedLanePositionChange != 0
                        && m_laneInfo.CanMoveLanePosition(this.Player.Index, m_trackPosition, requestedLanePositionChange))
                    {
                        m_targetTrackPosition = m_laneInfo.StartMoving(this.Player.Index, m_trackPosition, 0, requestedLanePositionChange);
                    }
                }
            }
        }
        else
        {
            bool performingTrick = IsPerformingTrick(false);

            // A new trick starts only when none is playing.
            if (this.Player.RequestedTrick() && !performingTrick)
            {
                int trick = this.Player.GetRequestedTrick();
                m_animator.SetInteger(Anim_TrickType, trick);
                m_animator.SetTrigger(Anim_Trick);

                m_requestedTrick = true;
                // A trick already in the recent history pays RepeatTrickPoints. The history holds
                // at most 3 entries after trimming.
                m_repeatTrick = m_recentTricks.Contains(trick);

                m_recentTricks.Add(trick);
                // Trimmed after adding: after tricks 1, 2, 3, a fourth trick 1 pays
                // RepeatTrickPoints and leaves 2, 3, 1.
                if (m_recentTricks.Count >= 4)
                {
                    m_recentTricks.RemoveAt(0);
                }
            }

            // Points are paid on the first frame the animator is in a trick state;
            // m_requestedTrick carries the request across frames until then.
            if (performingTrick)
            {
                if (m_requestedTrick)
                {
                    this.Player.Score += m_repeatTrick ? RepeatTrickPoints : TrickPoints;
                    m_requestedTrick = false;
                    m_oneShotAudio.PlayOneShot(TrickSound);
                }
                // Clearing the trigger stops it firing again once the trick is showing.
                m_animator.ResetTrigger(Anim_Trick);
            }
        }
    }

    private void UpdateAI()
    {
        AIPlayer p = (AIPlayer)this.Player;

        bool requestedMove = false;

        int oldLayer = m_trackPosition.LaneIndex + (int)SceneLayer.SceneLayer_Lane0;
        int targetLayer = m_targetTrackPosition.HasValue ? (m_targetTrackPosition.Value.LaneIndex + (int)SceneLayer.SceneLayer_Lane0) : oldLayer;

        const float rayDistC = 0.5f, rayDistR = 0.5f;

        int hitMask = (1 << oldLayer) | (1 << targetLayer)
            | (1 << (int)SceneLayer.SceneLayer_AllLanes);

        //check obstruction in middle of board
        Vector2 offset = new Vector2(-m_collider.size.x*0.5f, 0);
        // Sections move along +X, so a ray toward -X from the collider's left edge looks at what
        // is coming; a hit while grounded asks for a move.
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position + new Vector3(offset.x, offset.y), Vector2.left, rayDistC, hitMask);
        Debug.DrawLine(transform.position + new Vector3(offset.x, offset.y), transform.position + new Vector3(offset.x, offset.y) + Vector3.left * rayDistC, Color.red);
        if (m_onground && hits.Length > 0)
        {
            requestedMove = true;
        }

        Vector2 offsetRight = new Vector2(-m_collider.size.x * 0.5f, 0);
        // A downward ray from the same point that hits nothing, grounded or not, also asks for a
        // move.
        hits = Physics2D.RaycastAll(transform.position + new Vector3(offsetRight.x, offsetRight.y), Vector2.down, rayDistR, hitMask);
        Debug.DrawLine(transform.position + new Vector3(offsetRight.x, offsetRight.y), transform.position + new Vector3(offsetRight.x, offsetRight.y) + Vector3.down * rayDistR, Color.blue);
        if (hits.Length == 0)
        {
            requestedMove = true;
        }

        // The AIPlayer receives the request together with whether the rider is airborne.
        p.Update(requestedMove, !m_onground);
    }
}
