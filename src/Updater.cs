/*
 * Code elsewhere subscribes to the static onUpdate, onFixedUpdate and onLateUpdate events, and the
 * Updater object raises each one from its matching Unity callback.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// Lazily created host, kept through scene loads, that relays Unity's Update, FixedUpdate and
/// LateUpdate to static events.
/// </summary>
public class Updater : MonoBehaviour
{
    #region Instance
    private static Updater _instance;

    public static Updater Instance
    {
        get
        {
            // AddComponent runs Awake at once, which assigns _instance, so the getter returns the
            // new component.
            if (_instance == null)
            {
                var newObject = new GameObject("Updater");
                newObject.AddComponent<Updater>();
            }

            return _instance;
        }
    }
    #endregion

    #region Events
    public delegate void OnUpdate();
    public static event OnUpdate onUpdate;

    public delegate void OnFixedUpdate();
    public static event OnFixedUpdate onFixedUpdate;

    public delegate void OnLateUpdate();
    public static event OnLateUpdate onLateUpdate;
    #endregion
    #region Monobehaviours
    void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // Events are null when they have no subscribers, hence the checks.
        if (onUpdate != null)
            onUpdate();
    }

    void FixedUpdate()
    {
        if (onFixedUpdate != null)
            onFixedUpdate();
    }

    void LateUpdate()
    {
        if (onLateUpdate != null)
            onLateUpdate();
    }

    void OnDestroy()
    {
        // Clearing the field lets the next Instance access build a fresh object; static
        // subscriptions survive this.
        _instance = null;
    }
    #endregion
}
