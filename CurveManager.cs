/*
 * Scene singleton holding two inspector-set animation curves; Awake stores the instance and keeps
 * its GameObject across scene loads.
 */
using UnityEngine;

public class CurveManager : MonoBehaviour
{
    [Header("相机跟随曲线")]
    public AnimationCurve cameraFollowCurve;
    [Header("诅咒跟随曲线")]
    public AnimationCurve followCurve;
    public static CurveManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
