/*
 * Extension methods on Transform that set, add to or reset one or all axes of world position,
 * local position, local scale, and world and local Euler angles. Single-axis setters read the
 * other two axes from the transform's current value and write all three back. Overloads taking a
 * Transform or GameObject read the matching property from that object and forward to the float or
 * vector overload. Most methods build the new vector in one shared static buffer before assigning
 * it.
 */
using UnityEngine;

public static class TransformExtension {
    /// <summary>
    /// Shared scratch vector used by the methods that build a vector field by field. Vector3 is a
    /// struct, so each assignment to a transform property copies it, and later calls cannot change
    /// values already written.
    /// </summary>
    static Vector3 tmpVector3 = new Vector3();
    
    public static void SetPosition(this Transform tf, float x, float y, float z) {
        tmpVector3.Set(x, y, z);
        tf.position = tmpVector3;
    }
    
    /// <summary>
    /// Assigns vec directly without the buffer; tf.transform is tf itself.
    /// </summary>
    public static void SetPosition(this Transform tf, Vector3 vec) {
        tf.transform.position = vec;
    }
    
    /// <summary>
    /// When assign is true, target's world position is copied in one assignment; when it is false,
    /// the copy goes through the float overload and the shared buffer. Both end at the same world
    /// position.
    /// </summary>
    public static void SetPosition(this Transform tf, Transform target, bool assign=false) {
        if (assign) {
            tf.position = target.position;
        }
        else  {
            tf.SetPosition(target.position.x, target.position.y, target.position.z);
        }
    }
    
    public static void SetPosition(this Transform tf, GameObject obj, bool assign=false) {
        tf.SetPosition(obj.transform, assign);
    }
    
    public static void SetPositionX(this Transform tf, float x) {
        // Reads position.y and z before writing, so a transform at (1,2,3) given x=5 ends at
        // (5,2,3) in world space.
        tmpVector3.Set(x, tf.position.y, tf.position.z);
        tf.position = tmpVector3;
    }
    
    public static void SetPositionY(this Transform tf, float y) {
        tmpVector3.Set(tf.position.x, y, tf.position.z);
        tf.position = tmpVector3;
    }
    
    public static void SetPositionZ(this Transform tf, float z) {
        tmpVector3.Set(tf.position.x, tf.position.y, z);
        tf.position = tmpVector3;
    }
    
    public static void AddPosition(this Transform tf, float x, float y, float z) {
        // Offsets the current world position; (1,2,3) plus (0.5,0,-1) gives (1.5,2,-2).
        tmpVector3.Set(tf.position.x + x, tf.position.y + y, tf.position.z + z);
        tf.position = tmpVector3;
    }
    
    public static void AddPosition(this Transform tf, Vector3 vec) {
        tmpVector3.Set(tf.position.x + vec.x, tf.position.y + vec.y, tf.position.z + vec.z);
        tf.position = tmpVector3;
    }
    
    public static void AddPosition(this Transform tf, Transform target) {
        // Adds target's world position as an offset vector; it does not move toward target. A tf
        // at (1,0,0) with target at (2,0,0) ends at (3,0,0).
        tf.AddPosition(target.position);
    }
    
    public static void AddPosition(this Transform tf, GameObject go) {
        tf.AddPosition(go.transform.position);
    }
    
    public static void ResetPosition(this Transform tf) {
        tf.position = Vector3.zero;
    }
    
    public static void SetLocalPosition(this Transform tf, float x, float y, float z) {
        tmpVector3.Set(x, y, z);
        tf.localPosition = tmpVector3;
    }
    
    public static void SetLocalPosition(this Transform tf, Vector3 pos) {
        tmpVector3.Set(pos.x, pos.y, pos.z);
        tf.localPosition = tmpVector3;
    }
    
    /// <summary>
    /// When assign is true, obj's world position is written to tf.position; when it is false, obj's
    /// local position is written to tf.localPosition. The two give the same world result only when
    /// both parents place local space identically.
    /// </summary>
    public static void SetLocalPosition(this Transform tf, GameObject obj, bool assign=false) {
        if (assign) {
            tf.position = obj.transform.position;
        }
        else  {
            tf.SetLocalPosition(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
        }
    }
    
    public static void SetLocalPositionX(this Transform tf, float x) {
        // Single-axis local setters keep the other two local components; no parent transform
        // enters the computation.
        tmpVector3.Set(x, tf.localPosition.y, tf.localPosition.z);
        tf.localPosition = tmpVector3;
    }
    
    public static void SetLocalPositionY(this Transform tf, float y) {
        tmpVector3.Set(tf.localPosition.x, y, tf.localPosition.z);
        tf.localPosition = tmpVector3;
    }
    
    public static void SetLocalPositionZ(this Transform tf, float z) {
        tmpVector3.Set(tf.localPosition.x, tf.localPosition.y, z);
        tf.localPosition = tmpVector3;
    }
    
    public static void AddLocalPosition(this Transform tf, float x, float y, float z) {
        // Adds an offset in parent space; localPosition (0,1,0) plus (2,0,0) becomes (2,1,0).
        tmpVector3.Set(tf.localPosition.x + x, tf.localPosition.y + y, tf.localPosition.z + z);
        tf.localPosition = tmpVector3;
    }
    
    public static void AddLocalPosition(this Transform tf, Vector3 vec) {
        tmpVector3.Set(tf.localPosition.x + vec.x, tf.localPosition.y + vec.y, tf.localPosition.z + vec.z);
        tf.localPosition = tmpVector3;
    }
    
    public static void AddLocalPosition(this Transform tf, Transform target) {
        // Uses target's localPosition as the offset, whatever parent target has.
        tf.AddLocalPosition(target.localPosition);
    }
    
    public static void AddLocalPosition(this Transform tf, GameObject go) {
        tf.AddLocalPosition(go.transform.localPosition);
    }
    
    public static void ResetLocalPosition(this Transform tf) {
        tf.localPosition = Vector3.zero;
    }
    
    public static void SetLocalScale(this Transform tf, float x, float y, float z) {
        tmpVector3.Set(x, y, z);
        tf.localScale = tmpVector3;
    }
    
    public static void SetLocalScale(this Transform tf, Vector3 vec) {
        tf.localScale = vec;
    }
    
    public static void SetLocalScale(this Transform tf, Transform target) {
        // Copies target's local scale component by component; the parent scales of both transforms
        // are ignored.
        tf.SetLocalScale(target.localScale.x, target.localScale.y, target.localScale.z);
    }
    
    public static void SetLocalScale(this Transform tf, GameObject target) {
        tf.SetLocalScale(target.transform.localScale.x, target.transform.localScale.y, target.transform.localScale.z);
    }
    
    public static void SetLocalScaleX(this Transform tf, float x) {
        tmpVector3.Set(x, tf.localScale.y, tf.localScale.z);
        tf.localScale = tmpVector3;
    }
    
    public static void SetLocalScaleY(this Transform tf, float y) {
        tmpVector3.Set(tf.localScale.x, y, tf.localScale.z);
        tf.localScale = tmpVector3;
    }
    
    public static void SetLocalScaleZ(this Transform tf, float z) {
        tmpVector3.Set(tf.localScale.x, tf.localScale.y, z);
        tf.localScale = tmpVector3;
    }
    
    public static void AddLocalScale(this Transform tf, float x, float y, float z) {
        // Scale is added, not multiplied: localScale (1,1,1) plus (1,0,0) gives (2,1,1), and a
        // negative offset can bring an axis to zero or below.
        tmpVector3.Set(tf.localScale.x + x, tf.localScale.y + y, tf.localScale.z + z);
        tf.localScale = tmpVector3;
    }
    
    public static void AddLocalScale(this Transform tf, Vector3 vec) {
        tmpVector3.Set(tf.localScale.x + vec.x, tf.localScale.y + vec.y, tf.localScale.z + vec.z);
        tf.localScale = tmpVector3;
    }
    
    public static void AddLocalScale(this Transform tf, Transform target) {
        tf.AddLocalScale(target.localScale);
    }
    
    public static void AddLocalScale(this Transform tf, GameObject go) {
        tf.AddLocalScale(go.transform.localScale);
    }
    
    public static void ResetLocalScale(this Transform tf) {
        // Resets to (1,1,1), the identity scale, while the position resets use zero.
        tf.localScale = Vector3.one;
    }
    
    public static void SetEulerAngles(this Transform tf, float x, float y, float z) {
        tmpVector3.Set(x, y, z);
        tf.eulerAngles = tmpVector3;
    }
    
    public static void SetEulerAngles(this Transform tf, Transform target) {
        tf.SetEulerAngles(target.eulerAngles.x, target.eulerAngles.y, target.eulerAngles.z);
    }
    
    public static void SetEulerAngles(this Transform tf, GameObject target) {
        tf.SetEulerAngles(target.transform.eulerAngles.x, target.transform.eulerAngles.y, target.transform.eulerAngles.z);
    }
    
    public static void SetEulerAnglesX(this Transform tf, float x) {
        // The two kept angles come from reading eulerAngles, which Unity derives from the stored
        // rotation. They may therefore differ numerically from values set earlier while still
        // describing the same rotation.
        tmpVector3.Set(x, tf.eulerAngles.y, tf.eulerAngles.z);
        tf.eulerAngles = tmpVector3;
    }
    
    public static void SetEulerAnglesY(this Transform tf, float y) {
        tmpVector3.Set(tf.eulerAngles.x, y, tf.eulerAngles.z);
        tf.eulerAngles = tmpVector3;
    }
    
    public static void SetEulerAnglesZ(this Transform tf, float z) {
        tmpVector3.Set(tf.eulerAngles.x, tf.eulerAngles.y, z);
        tf.eulerAngles = tmpVector3;
    }
    
    public static void SetLocalEulerAngles(this Transform tf, float x, float y, float z) {
        tmpVector3.Set(x, y, z);
        tf.localEulerAngles = tmpVector3;
    }
    
    public static void SetLocalEulerAngles(this Transform tf, Transform target) {
        tf.SetLocalEulerAngles(target.localEulerAngles.x, target.localEulerAngles.y, target.localEulerAngles.z);
    }
    
    public static void SetLocalEulerAngles(this Transform tf, GameObject target) {
        tf.SetLocalEulerAngles(target.transform.localEulerAngles.x, target.transform.localEulerAngles.y, target.transform.localEulerAngles.z);
    }
    
    public static void SetLocalEulerAnglesX(this Transform tf, float x) {
        tmpVector3.Set(x, tf.localEulerAngles.y, tf.localEulerAngles.z);
        tf.localEulerAngles = tmpVector3;
    }
    
    public static void SetLocalEulerAnglesY(this Transform tf, float y) {
        tmpVector3.Set(tf.localEulerAngles.x, y, tf.localEulerAngles.z);
        tf.localEulerAngles = tmpVector3;
    }
    
    public static void SetLocalEulerAnglesZ(this Transform tf, float z) {
        tmpVector3.Set(tf.localEulerAngles.x, tf.localEulerAngles.y, z);
        tf.localEulerAngles = tmpVector3;
    }

    public static void AddEulerAnglesX(this Transform tf, float x) {
        // Adds to the current world angle. Unity reports eulerAngles in 0 to 360, so x=350 plus 20
        // writes 370, which is the same rotation as 10.
        tmpVector3.Set(tf.eulerAngles.x + x, tf.eulerAngles.y, tf.eulerAngles.z);
        tf.eulerAngles = tmpVector3;
    }
    
    public static void AddEulerAnglesY(this Transform tf, float y) {
        tmpVector3.Set(tf.eulerAngles.x, tf.eulerAngles.y + y, tf.eulerAngles.z);
        tf.eulerAngles = tmpVector3;
    }
    
    public static void AddEulerAnglesZ(this Transform tf, float z) {
        tmpVector3.Set(tf.eulerAngles.x, tf.eulerAngles.y, tf.eulerAngles.z + z);
        tf.eulerAngles = tmpVector3;
    }
    
    public static void ResetLocalEulerAngles(this Transform tf) {
        // Zero local angles give the identity rotation relative to the parent.
        tmpVector3.Set(0,0,0);
        tf.localEulerAngles = tmpVector3;
    }
}
