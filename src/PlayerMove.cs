/*
 * Base mover shared by both character movers. It caches the PlayerCore on the same object and
 * exposes running, turning and can-move state. It provides wall-checked forward stepping, ground
 * snapping and speed-limited steps toward a point. Subclasses override IsMovable and UpdateMain.
 */
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by Player. Methods below that read this field directly rely on Player having
    /// been read first.
    /// </summary>
    private PlayerCore mPlayerCore; // キャラ情報.

    // 移動判定オブジェクト.
    private RaycastHit mHitCheckObject;
    private Ray mHitCheckRay = new Ray();

    private bool mIsRunning;

    /// <summary>
    /// Wall probes start 0.5 above the feet so the ground under the character is not reported as a
    /// wall.
    /// </summary>
    protected static readonly Vector3 StartOffset = new Vector3(0, 0.5f, 0);      // 壁判定オフセット.
    /// <summary>
    /// Ground probes end 5 below the feet. A drop deeper than that leaves the character in the air.
    /// </summary>
    private static readonly Vector3 EndOffset = new Vector3(0, -5.0f, 0);    // 地面へ降りていくオフセット.

    /// <summary>
    /// Head joint located on first use of MoveCheckLinecast, then reused.
    /// </summary>
    private GameObject _LineCastStartObj;

    #region -  Properties  -
    public PlayerCore Player
    {
        get
        {
            if (mPlayerCore == null)
                mPlayerCore = this.gameObject.GetComponent<PlayerCore>();

            return mPlayerCore;
        }
    }

    /// <summary>
    /// Reads the transform through Player, so the cached field is filled on first use.
    /// </summary>
    protected virtual Transform Transform
    {
        get { return Player.transform; }
    }

    // 移動可能か否か
    public virtual bool IsMovable
    {
        // The base type can never move. Subclasses supply the real rule.
        get { return false; }
    }

    // 方向転換しているか否か
    public bool IsTurn { get; set; }

    // 移動可能か(疑似的.
    public bool IsRunning
    {
        get { return mIsRunning; }
        set { mIsRunning = value; }
    }
    #endregion


    #region - virtual methods -
    public virtual void UpdateMain() { }
    #endregion


    /// <summary>
    /// キャラクターのリニアキャストレイヤーを判定し、動ける判定を決める.
    /// </summary>
    /// <param name="distance">Distance.</param>
    /// <param name="layerMask"><see cref="PlayerCore"/> layer mask.</param>
    public bool MoveCheckLinecast(float distance, int layerMask)
    {
        if (_LineCastStartObj == null)
        {
            _LineCastStartObj = ModelJointCashier.GetJoint(Player.gameObject, "head_j015", 10);
        }

        // Reading Player here fills mPlayerCore before the lines below use it directly.
        mHitCheckRay.origin = Player.transform.position + StartOffset;
        mHitCheckRay.direction = mPlayerCore.transform.forward;

        // The ray length is the step distance plus the head-to-feet offset when the joint exists.
        float stratDiffi;
        if (_LineCastStartObj)
        {
            Vector3 dis = mPlayerCore.transform.position - _LineCastStartObj.transform.position + StartOffset;
            stratDiffi = dis.magnitude;
        }
        else
        {
            stratDiffi = (mPlayerCore.transform.position + StartOffset).magnitude;
        }

        // 移動予定の座標
        Vector3 nextPosition = mPlayerCore.transform.position + mPlayerCore.transform.forward * distance;

        // 移動する方向にオブジェクトがある.
        if (Physics.Raycast(mHitCheckRay, distance + stratDiffi, 1 << layerMask))
        {
            return false;
        }

        mPlayerCore.transform.position = nextPosition;

        return true;
    }

    /// <summary>
    /// キャラクターデフォルトのリニアキャストレイヤーをチェックし、着地するか否か.
    /// </summary>
    public void LandingToGround(int layerMask)
    {
        // Player is read first so mPlayerCore is set for the next line.
        Vector3 beforeAddPosition = Player.transform.position + StartOffset;
        Vector3 nextPosition = mPlayerCore.transform.position + EndOffset;

        // 床に着地.
        if (Physics.Linecast(beforeAddPosition, nextPosition, out mHitCheckObject, 1 << layerMask))
        {
            mPlayerCore.transform.position = mHitCheckObject.point;
            mPlayerCore.transform.AddLocalPosition(0f, 0.005f, 0f);
        }
    }

    protected void MoveTowards(Vector3 position, float time)
    {
        // The character faces the target first, including any height difference.
        Transform.LookAt(position);

        float actualSpeed = Player.Speed * time;
        // Moves at most Speed × time and never passes the target. For example, Speed 5 at 0.02
        // moves 0.1.
        Transform.position = Vector3.MoveTowards(Transform.position, position, actualSpeed);
    }

    protected void MoveTowardObject(GameObject obj, float time)
    {
        MoveTowards(obj.transform.position, time);
    }

    protected void MoveTowardsNotRotate(Vector3 position, float time)
    {
        float actualSpeed = Player.Speed * time;
        Transform.position = Vector3.MoveTowards(Transform.position, position, actualSpeed);
    }
}
