/*
 * Shows a floating score for each score-spawn event. It keeps a pool of 40 widgets built from the
 * serialized prefab and projects the event's world position to screen space with the main camera.
 * It then parents a pooled widget under this object, pins it inside the central part of the screen
 * and hands it the event to display.
 */
using UnityEngine;

public class AddScoreDisplay : MonoBehaviour
{
    [SerializeField]
    WorldScore _uiPrefab;
    Camera _camera;
    Pooling<WorldScore> _scorePool = new Pooling<WorldScore>();
    
    void OnEnable()
    {
        _camera = Camera.main;
        _scorePool.AddToPool(40, _uiPrefab);
        Events.Instance.AddListener<OnScoreSpawnEvent>(HandleOnScoreSpawn);
    }

    private void OnDisable()
    {
        Events.Instance.RemoveListener<OnScoreSpawnEvent>(HandleOnScoreSpawn);
    }

    private void HandleOnScoreSpawn(OnScoreSpawnEvent e)
    {
        var position = _camera.WorldToScreenPoint(e.Position);
        var newScore = _scorePool.Use(position, Quaternion.identity);
        if (newScore != null)
        {
            newScore.Pool = _scorePool;
            var rectTrans = newScore.GetComponent<RectTransform>();
            rectTrans.SetParent(transform, false);
            rectTrans.position = ClampToMiddleOfScreen(position);
            newScore.Display(e);
        }
    }

    Vector3 ClampToMiddleOfScreen(Vector3 screenPoint)
    {
        Vector3 point = screenPoint;
        // Integer math keeps the middle quarter of each axis: for an 800-pixel width, 800*5/8 is
        // 500, so widthClamp is 300 and x is held to 300..500; height works the same way.
        var widthClamp = Screen.width - Screen.width * 5 / 8;
        var heightClamp = Screen.height - Screen.height * 5 / 8;
        if (point.x > Screen.width - widthClamp)
        {
            point.x = Screen.width - widthClamp;
        }
        else if (point.x < widthClamp)
        {
            point.x = widthClamp;
        }
        if (point.y > Screen.height - heightClamp)
        {
            point.y = Screen.height - heightClamp;
        }
        else if (point.y < heightClamp)
        {
            point.y = heightClamp;
        }
        point.z = 0;
        return point;
    }
}
