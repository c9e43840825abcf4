/*
 * Declares a default loader for ParticleSetting rows and the row type itself. A row names an
 * effect, the joint it attaches to and a lifetime, and holds a position, rotation and scale
 * offset. Each offset is read and written as text through an offset_ string property that converts
 * to and from a Vector3 with a private setter.
 */
using UnityEngine;
using System;
/// <summary>
/// 本情報のキャッシュJsonData化
/// </summary>
public class LoadJsons_ParticleSetting : ILoadJsonUserDefault<ParticleSetting>
{
	#region API
	#endregion
}

/// <summary>
/// 表示定義用の情報
/// </summary>
[Serializable]
public class ParticleSetting : ISetting
{
	/// <summary>
	/// Public backing field of isParent, so both names read and write the same value.
	/// </summary>
	public bool _IsParent = false;

	public string effectName { get; set; }

	public string jointName { get; set; }

	public Vector3 offsetPosition { get; private set; }

	public Vector3 offsetEulerAngle { get; private set; }

	public Vector3 offsetScale { get; private set; }

	public float lifeTime { get; set; }

	public bool isParent
	{
		get
		{
			return _IsParent;
		}
		set
		{
			_IsParent = value;
		}
	}

	public string GroupName { get; set; }

	public string offset_anchor
	{
		get
		{
			// The getter rebuilds comma-joined text from the stored vector, while the setter
			// parses text through MyRefretion.convertVector3.
			return StringExtension.Replacement("{0},{1},{2}",
				offsetPosition.x, offsetPosition.y, offsetPosition.z);
		}

		set
		{
			offsetPosition = MyRefretion.convertVector3(value);
		}
	}

	public string offset_rotation
	{
		get
		{
			return StringExtension.Replacement("{0},{1},{2}",
				offsetEulerAngle.x, offsetEulerAngle.y, offsetEulerAngle.z);
		}

		set
		{
			offsetEulerAngle = MyRefretion.convertVector3(value);
		}
	}

	public string offset_scale
	{
		get
		{
			return StringExtension.Replacement("{0},{1},{2}",
				offsetScale.x, offsetScale.y, offsetScale.z);
		}

		set
		{
			offsetScale = MyRefretion.convertVector3(value);
		}
	}
}
