/*
 * Keeps a single music object alive across scene loads; any later copy destroys its own game
 * object in Awake.
 */
using UnityEngine;

public class MusicBehaviour : MonoBehaviour
{
    static MusicBehaviour m_instance;

    void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        m_instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
