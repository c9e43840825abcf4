/*
 * Abstract base for per-bullet hit handlers: the owning bullet is set through Bullet, subclasses
 * report from both triggers whether a hit was taken, and the virtual hooks do nothing by default.
 */
using UnityEngine;
using System;

/// <summary>
/// 当たった後の処理
/// </summary>
[Serializable]
public abstract class HitTriggerBase
{
	private BulletBase _Bullet = null;
	
	public BulletBase Bullet
	{
		get { return _Bullet; }
		set { _Bullet = value; }
	}
	
	/// <summary>
	/// 地形にあたった時
	/// </summary>
	/// <param name="hitPos">HitPos.</param>
	public abstract bool OnTriggerField(Vector3 hitPos);
	
	/// <summary>
	/// 当たり判定キャラにあたった時
	/// </summary>
	/// <param name="core">Core.</param>
	public abstract bool OnTriggerCharacter(CharacterCore core);

	private int _AttackValue;
	
	public virtual void Initialize()
	{
	}

	public virtual void Setup()
	{
	}
	
	public virtual void OnTriggerExit(CharacterCore core)
	{
	}
	
	public virtual void Update()
	{
	}

	public virtual void Dispose()
	{
	}
}
