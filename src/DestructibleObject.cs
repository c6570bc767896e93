/*
 * A breakable scenery object that the player smashes when its scaled HP is within the player's
 * current power; if it is too strong, its colliders turn solid and it takes the obstacle colour.
 * Dying raises the destroyed-by-player hook, frees the child shards as physics bodies with an
 * explosion force, shrinks them and hides the object after 2.5 seconds. Reset restores shard
 * poses, collider states and scales so the owning level can reuse it. Awake must run first, since
 * Reset and Die use the arrays it fills.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DestructibleObject : DestructibleElement
{
    /// <summary>
    /// Shared by every instance as parallel lists: the material at index i of _baseMats has its
    /// obstacle-coloured copy at index i of _redMats, so each source material is copied only once.
    /// </summary>
    static List<Material> _baseMats = new List<Material>();
    static List<Material> _redMats = new List<Material>();
    
    [HideInInspector] 
    public TerrainLevel Parent;
    Collider[] _colliders;

    public ParticleSystem particles;
    public ParticleSystem ExplosionFX;

    Collider[] _childColliders;
    Rigidbody[] _childRB;
    private Vector3[] _shardPositions;
    private Quaternion[] _shardRotations;
    private bool _red;
    private Tweener[] _tweens;
    public bool IsReset = true;

    /// <summary>
    /// False between Die and DestroyParts; Reset uses it to know that the shards are still
    /// scattered and must be restored there.
    /// </summary>
    private bool _endPhysic = true;

    void Awake()
    {
        if (_colliders == null)
        {
            _colliders = GetComponents<Collider>();
        }

        _childColliders = GetComponentsInChildren<Collider>(true);
        _childRB = GetComponentsInChildren<Rigidbody>(true);
        _shardPositions = new Vector3[_childRB.Length];
        _shardRotations = new Quaternion[_childRB.Length];
        for (int i = 0; i < _childRB.Length; i++)
        {
            _shardPositions[i] = _childRB[i].transform.localPosition;
            _shardRotations[i] = _childRB[i].transform.rotation;
        }
        _tweens = new Tweener[_childColliders.Length];
    }

    private Material SetNewMat(Material material)
    {
        // Looks up a copy made earlier for this material; the first call for a material creates
        // the copy, tinted with the manager's ObstacleColor, and records both at the same index.
        int index = _baseMats.FindIndex(x => x.Equals(material));

        if (index >= 0)
        {
            return _redMats[index];
        }
        
        var newMat = new Material(material);
        newMat.color = TerrainManager.Instance.ObstacleColor;
        newMat.name = "GREY"+newMat.name;
        _redMats.Add(newMat);
        _baseMats.Add(material);
        return newMat;
    }

    private Material SetOldMat(Material material)
    {
        int index = _redMats.FindIndex(x => x.Equals(material));
        return index >= 0 ? _baseMats[index] : material;
    }

    public void SetColor()
    {
        // Tints only when HP exceeds the current power and the object is not already tinted, and
        // untints once power has caught up, so repeated calls change nothing.
        if (HP > PlayerStats.Instance.GetCurrentPower() && !_red)
        {
            _red = true;
            MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                var mats = new Material[renderers[i].sharedMaterials.Length];
                for (int j = 0; j < renderers[i].sharedMaterials.Length; j++)
                {
                    mats[j] = SetNewMat(renderers[i].sharedMaterials[j]);
                }

                renderers[i].sharedMaterials = mats;
                renderers[i].sharedMaterial = SetNewMat(renderers[i].sharedMaterial);
            }
        }
        else if(_red && HP <= PlayerStats.Instance.GetCurrentPower())
        {
            MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                var mats = new Material[renderers[i].sharedMaterials.Length];
                for (int j = 0; j < renderers[i].sharedMaterials.Length; j++)
                {
                    mats[j] = SetOldMat(renderers[i].sharedMaterials[j]);
                }

                renderers[i].sharedMaterials = mats;
                renderers[i].sharedMaterial = SetOldMat(renderers[i].sharedMaterial);
            }
            _red = false;
        }
    }

    System.Collections.IEnumerator PutColor()
    {
        for (int i = 0; i < 2; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        SetColor();
    }

    public override int HP {
        get {
            if (Profile == null)
                return int.MaxValue;
            
            // No profile means the object cannot be broken. The profile HP grows by half per
            // terrain index: HP 100 on index 2 gives 100*(1+1) = 200, truncated to int.
            return (int) (Profile.HP*(1 + 0.5f*Parent.TerrainIndex));
        }
    }

    public void Reset()
    {
        // Stops a pending DestroyParts so it cannot hide the object after it has been reused.
        CancelInvoke("DestroyParts");
        gameObject.SetActive(true);
        if (_childRB != null) {
            for (int i = 0; i < _childColliders.Length; i++) {
                _childColliders[i].enabled = false;
                if (_tweens[i] != null) {
                    _tweens[i].Kill();
                    _childColliders[i].transform.localScale = Vector3.one;
                }
            }

            for (int i = 0; i < _colliders.Length; i++) {
                _colliders[i].enabled = true;
                _colliders[i].isTrigger = true;
            }
            
            for (int i = 0; i < _childRB.Length; i++) {
                _childRB[i].transform.localPosition = _shardPositions[i];
                // Shards are re-posed here only when DestroyParts has not run yet; otherwise it
                // has already restored their rotation, activity and scale.
                if (!_endPhysic) {
                    _childRB[i].isKinematic = true;
                    _childRB[i].transform.rotation = _shardRotations[i];
                    _childRB[i].gameObject.SetActive(true);
                    _childRB[i].transform.localScale = Vector3.one;
                }
            }
        }
        IsReset = true;
    }

    private void Split() {
        for (int i = 0; i < _childColliders.Length; i++) {
            _childColliders[i].isTrigger = false;
            _childColliders[i].enabled = true;
        }

        for (int i = 0; i < _childRB.Length; i++) {
            _childRB[i].isKinematic = false;
            // Random force of 900 to 1100 from the object's centre, with a radius of 100 times the
            // parent level's Size.
            _childRB[i].AddExplosionForce(UnityEngine.Random.Range(900f, 1100f), 
                transform.position,100f*Parent.Size);
        }

        for (int i = 0; i < _colliders.Length; i++) {
            _colliders[i].enabled = false;
        }
        IsReset = false;
    }

    public void OnTriggerEnter(Collider collision) {
        if (collision.CompareTag("Player")) {
            // Too strong to break: making the colliders solid turns the object into an obstacle
            // that physically blocks the player.
            if (Profile != null && HP <= PlayerStats.Instance.GetCurrentPower()) {
                Die();
            }
            else {
                var colliders = GetComponentsInChildren<Collider>();
                for (int i = 0; i < colliders.Length; i++) {
                    colliders[i].isTrigger = false;
                }
            }
        }
    }

    public void Die()
    {
        OnDestroyedByPlayer();
        Split();
        if (particles != null) {
            particles.Play(true);
        }
        DestroyPartsAfterDelay(2.5f);
    }

    private void DestroyPartsAfterDelay(float delay) {
        // Marks the shards as scattered until DestroyParts runs 2.5 seconds later, after the
        // 2-second shrink to 0.1 has finished. The root's own collider is skipped so the object
        // itself is not shrunk.
        _endPhysic = false;
        Invoke("DestroyParts", delay);
        for (int i = 0; i < _childColliders.Length; i++) {
            if (_childColliders[i].gameObject != gameObject) {
                _tweens[i] = _childColliders[i].transform.DOScale(0.1f, 2f);
            }
        }
    }

    void DestroyParts() {
        for (int i = 0; i < _childColliders.Length; i++) {
            if (_childColliders[i].gameObject != gameObject) {
                _childColliders[i].enabled = false;
                _childColliders[i].gameObject.SetActive(false);
            }
        }

        // Shards with a rigidbody are made kinematic, given their stored rotation and shown at
        // unit scale, so the next Reset only has to move them back into place.
        for (int i = 0; i < _childRB.Length; i++) {
            _childRB[i].isKinematic = true;
            _childRB[i].transform.rotation = _shardRotations[i];
            _childRB[i].gameObject.SetActive(true);
            _childRB[i].transform.localScale = Vector3.one;
        }

        this.gameObject.SetActive(false);
        _endPhysic = true;
    }
}
