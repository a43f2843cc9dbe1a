using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The catch-me kitten on the map. It runs along the path MapScene gives it, pillow by pillow in
/// level order, and stops at the target; the hint beside it counts down the chase time.
/// </summary>
public class KittenAnimator : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private CatchMeHintWindow _hint;

    /// <summary>
    /// Map units a second.
    /// </summary>
    [SerializeField]
    private float _speed = 300f;

    private List<Vector3> _path = new List<Vector3>();
    #endregion

    #region Methods
    private void Start()
    {
        if (_hint != null)
        {
            _hint.Init(this);
        }
    }

    /// <summary>
    /// The path in level order; its last point is the target.
    /// </summary>
    public void CreatePath(Dictionary<int, Vector3> path)
    {
        _path = path.OrderBy(item => item.Key).Select(item => item.Value).ToList();
    }

    /// <summary>
    /// A new chase runs the whole path; a chase already running leaves the kitten at the target.
    /// </summary>
    public void Run()
    {
        if (_path.Count == 0)
        {
            return;
        }

        if (CatchMeManager.Instance.NeedToRun)
        {
            StartCoroutine(RunCoroutine());
        }
        else
        {
            transform.position = _path[_path.Count - 1];
        }
    }

    private IEnumerator RunCoroutine()
    {
        transform.position = _path[0];
        for (int i = 1; i < _path.Count; i++)
        {
            Vector3 target = _path[i];
            while (transform.position != target)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, _speed * Time.deltaTime);
                yield return null;
            }
        }
        CatchMeManager.Instance.NeedToRun = false;
    }
    #endregion
}
