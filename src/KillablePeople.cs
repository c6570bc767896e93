/*
 * A person that dies on first trigger contact with the player: it raises the destroyed hook and
 * makes its collider solid. Reset puts the collider back to a trigger and restores the pose
 * captured on enable.
 */
using UnityEngine;

public class KillablePeople : DestructibleElement, IPoolable
{
    Collider _collider;
    Animator _anim;

    Vector3 _localPos;
    Quaternion _localRot;

    bool _alive;
    public bool IsReset = true;

    void OnEnable()
    {
        if (_collider == null)
        {
            _collider = GetComponent<Collider>();
        }
        if (_anim == null)
        {
            _anim = GetComponent<Animator>();
        }

        // Captured on every enable, so the pose that Reset restores is the one the object had when
        // it was last enabled.
        _localPos = transform.localPosition;
        _localRot = transform.localRotation;

        _alive = true;
    }

    public void OnTriggerEnter(Collider collision) {
        if (_alive && collision.CompareTag("Player")) {
            Die();
        }
    }

    void Die()
    {
        OnDestroyedByPlayer();
        _alive = false;
        IsReset = false;
        _collider.isTrigger = false;
    }

    public void Reset()
    {
        _collider.isTrigger = true;
        transform.localPosition = _localPos;
        transform.localRotation = _localRot;
        IsReset = true;
    }
}
