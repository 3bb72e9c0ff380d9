/*
 * Owns a round's track and riders. Prepare hides RootObject's existing children and builds a
 * "Tracks" object holding a PlayerTrackComponent and an empty "Characters" container. Restart
 * spawns one character per active player and repopulates the track, after which Update advances
 * the track and then each character every frame. A PlayerLeftMessage removes that player's
 * character mid-round.
 */
using UnityEngine;

public class SteakTrackManager : BaseManager
{
    public const int MaxPlayers = 4;

    public GameObject RootObject;
    public GameObject SteakPrefab;
    public SectionProgression[] TrackProgression;
    public TrackSectionAsset[] TrackCollections;

    /// <summary>
    /// Slots are indexed by Player.Index, so indices must be below MaxPlayers; empty slots are
    /// null.
    /// </summary>
    private SteakCharacterControllerComponent[] m_characters = new SteakCharacterControllerComponent[MaxPlayers];

    private bool m_playingGame;

    private GameObject m_tracksObject;
    private GameObject m_charactersObject;

    private PlayerTrackComponent m_track;

    private TrackLaneInfo m_laneInfo;

    public override void Prepare()
    {
        base.Prepare();
        m_messageHandler.AddHandler<PlayerLeftMessage>(this.OnPlayerLeft);

        m_laneInfo = new TrackLaneInfo();

        for (int i = 0; i < RootObject.transform.childCount; ++i)
        {
            RootObject.transform.GetChild(i).gameObject.SetActive(false);
        }

        m_tracksObject = new GameObject("Tracks");
        m_tracksObject.transform.SetParent(this.RootObject.transform, false);

        m_track = m_tracksObject.AddComponent<PlayerTrackComponent>();
        m_track.Sections = new GroupedTrackSections(TrackCollections);
        m_track.TrackProgression = TrackProgression;

        m_charactersObject = new GameObject("Characters");
        m_charactersObject.transform.SetParent(this.RootObject.transform, false);
    }

    void OnPlayerLeft(PlayerLeftMessage message)
    {
        for (int i = 0; i < m_characters.Length; ++i)
        {
            if (m_characters[i] != null && m_characters[i].Player == message.Player)
            {
                Destroy(m_characters[i].gameObject);
                m_characters[i] = null;
            }
        }
    }

    /// <summary>
    /// Empty slots are skipped, so with no characters at all the result is true.
    /// </summary>
    public bool HaveAllPlayersCrashed()
    {
        bool allCrashed = true;
        for (int i = 0; i < m_characters.Length; ++i)
        {
            if (m_characters[i] != null)
            {
                allCrashed &= m_characters[i].HasCrashed();
            }
        }
        return allCrashed;
    }

    public void Restart()
    {
        // Lane occupancy is cleared before spawning, since each character's Prepare spawns its
        // player into it.
        m_laneInfo.Clear();

        for (int i = 0; i < m_characters.Length; ++i)
        {
            if (m_characters[i] != null)
            {
                Destroy(m_characters[i].gameObject);
                m_characters[i] = null;
            }
        }

        foreach (var player in GM.Get<PlayerManager>().ActivePlayers)
        {
            int index = player.Index;
            // Scores are zeroed on every restart.
            player.Score = 0;
            
            GameObject character = GameObject.Instantiate<GameObject>(SteakPrefab, m_charactersObject.transform);
            character.name = string.Format("Player_{0}", index + 1);
            SteakCharacterControllerComponent characterController = character.GetComponent<SteakCharacterControllerComponent>();
            characterController.Prepare(player, m_laneInfo);

            m_characters[index] = characterController;
        }

        m_track.InitialPopulate();

        m_playingGame = true;
    }

    private void Update()
    {
        // Nothing moves until Restart has run once.
        if (!m_playingGame)
        {
            return;
        }

        // The speed is read before the track updates, so track and characters move by the same
        // amount this frame and crashed riders drift with the track.
        float speed = m_track.GetSpeed();

        // The crash state passed here stops further speed increases past the last stage.
        m_track.UpdateMovement(speed, this.HaveAllPlayersCrashed());

        for (int i = 0; i < m_characters.Length; ++i)
        {
            var character = m_characters[i];
            if (character != null)
            {
                character.UpdateMovement(speed);
            }
        }
    }
}
