/*
 * A pooled terrain chunk that owns its breakable objects, people and collectibles. Each enable
 * subscribes to reset and power events, rescales the chunk after a short delay, picks its
 * collectibles and resets its contents if any were broken or killed. Update raises the remove
 * event once this is the oldest chunk, far enough away and behind the player. Remove returns the
 * chunk to its pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Raised by the oldest level once the player has left it behind; the manager then adds a new
/// chunk.
/// </summary>
public class OnTerrainRemoveEvent : GameEvent
{
}

public class TerrainLevel : MonoBehaviour, IPoolable
{
    [HideInInspector] 
    public Pooling<TerrainLevel> TerrainPool;
    
    public float Size;
    [HideInInspector]
    public int TerrainIndex;
    public ETerrainType Type;
    public ETerrainCategory Category;

    private DestructibleObject[] _levelObjects;
    private KillablePeople[] _people;
    private Collectible[] _collectibles;
    

    [SerializeField]
    private bool _reset = true;

    private void Awake()
    {
        _levelObjects = GetComponentsInChildren<DestructibleObject>(true);
        for (int i = 0; i < _levelObjects.Length; i++)
        {
            // Objects read TerrainIndex and Size through Parent for their HP and explosion radius.
            _levelObjects[i].Parent = this;
        }
        _people = GetComponentsInChildren<KillablePeople>(true);
        _collectibles = GetComponentsInChildren<Collectible>(true);
    }

    /// <summary>
    /// A recycled level that still has a broken object or a killed person gets fully reset before it
    /// is reused.
    /// </summary>
    private void OnEnable() {
        Events.Instance.AddListener<OnResetGameEvent>(HandleResetGameEvent);
        Events.Instance.AddListener<OnPowerLevelIncreasedEvent>(HandleOnPowerLevelIncreased);
        
        StartCoroutine(Rescale());
        SetCollectibles();
        for (int i = 0; i < _levelObjects.Length; i++)
        {
            if (!_levelObjects[i].IsReset)
            {
                Reset();
                break;
            }
        } 
        for (int i = 0; i < _people.Length; i++)
        {
            if (!_people[i].IsReset)
            {
                Reset();
                break;
            }
        }
    }

    private void OnDisable()
    {
        _reset = false;
        Events.Instance.RemoveListener<OnResetGameEvent>(HandleResetGameEvent);
        Events.Instance.RemoveListener<OnPowerLevelIncreasedEvent>(HandleOnPowerLevelIncreased);
    }

    private void Start()
    {
    }

    private void HandleOnPowerLevelIncreased(OnPowerLevelIncreasedEvent e)
    {
        
        for (int i = 0; i < _levelObjects.Length; i++)
        {
            _levelObjects[i].SetColor(); 
        }
    }

    private void HandleResetGameEvent(OnResetGameEvent e)
    {
        Reset();
    }

    private IEnumerator Rescale() {
        // The scale depends on TerrainIndex, which the manager assigns right after taking the
        // chunk from its pool; the scale is 1 + 0.5*index, so index 4 gives 3.
        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < _levelObjects.Length; i++)
        {
            _levelObjects[i].SetColor();
        }
        yield return new WaitForSeconds(0.05f);
        yield return null;
        var scale = Vector3.one*TerrainManager.GetTerrainScale(TerrainIndex);
        transform.localScale = scale;
    }

    public void Reset()
    {
        if (!_reset)
        {
            transform.localScale = Vector3.one;
            for (int i = 0; i < _levelObjects.Length; i++)
            {
                _levelObjects[i].Reset();
            }

            for (int i = 0; i < _people.Length; i++)
            {
                _people[i].Reset();
            }

            _reset = true;
        }
    }

    public void Remove()
    {
        if (TerrainPool != null)
        {
            TerrainPool.ThrowBack(this);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void Update() {
        // Far enough means more than two scaled lengths: Size 50 at scale 3 needs over 300 units.
        // The z test leaves chunks that are still ahead of the player in place.
        if (TerrainManager.Instance.IsOldestLevel(this) && Vector3.Distance(Player.Instance.transform.position, transform.position) >
            Size * 2 * TerrainManager.GetTerrainScale(TerrainIndex)) {
            if (transform.position.z < Player.Instance.transform.position.z) {
                Events.Instance.Raise(new OnTerrainRemoveEvent());
            }
        }
    }

    private void SetCollectibles()
    {
        // Half the time one random collectible is shown. Random.Range with ints excludes the upper
        // bound, and -1 matches no index, so in the other half every collectible is hidden.
        var addCollectibles = Random.Range(0, 2) == 1;
        var index = addCollectibles ? Random.Range(0, _collectibles.Length) : -1;
        for (int i = 0; i < _collectibles.Length; i++)
        {
            if (i == index) _collectibles[i].Activate();
            else _collectibles[i].Deactivate();
        }
    }
}
