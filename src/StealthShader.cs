/*
 * Stealth mode for a character. Enabling swaps in the transparent stealth shader and sets a rim
 * color by team relation. A coroutine on the character then fades _Transparency from 1 to 0.2 over
 * about _TransparencyTime battle seconds and fires the enabled callback. Disabling stops any
 * running fade and either fades back to 1 or, with IsMoment set, jumps to 1 at once; both paths
 * fire the disabled callback. A fade stops without a callback once the TimeController instance is
 * gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StealthShader : CharaShaderBase
{
	private ChrDefine.UnitTeam _Team;
	private Shader _StealthShader;

	private Color _OwnTeamAndRepublicColor = new Color(0.1f, 0.22f, 0.82f, 1f);
	private Color _OwnTeamAndEmpireColor = new Color(0.43f, 0.08f, 0.08f, 1f);
	private Color _EnemyTeamColor = new Color(0.25f, 0.25f, 0.25f, 1f);

	private float _TransparencyMinValue = .2f;
	private float _TransparencyMaxValue = 1f;
	private int _RimColorBlock = -1;
	private int _TransparencyBlock = -1;

	private float _TransparencyTime = 1f;
	private bool _IsMoment = false;

	private Coroutine _Coroutine;

	private Color UseColor
	{
		get
		{
			// Compares the team captured at Initialize with the current playable character's team:
			// own-team Republic units get the blue rim, other own-team units the red one, and
			// enemies grey.
			if(_Team == SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam)
			{
				if(_Team == ChrDefine.UnitTeam.Republic)
				{
					return _OwnTeamAndRepublicColor;
				}
				else
				{
					return _OwnTeamAndEmpireColor;
				}
			}
			else
			{
				return _EnemyTeamColor;
			}
		}
	}

	public bool IsMoment
	{
		get
		{
			return _IsMoment;
		}
		set
		{
			_IsMoment = value;
		}
	}

	private IEnumerator TransitionStealth()
	{
		// Example: (1 - 0.2) / 1 = 0.8 per battle second; at a delta of about 0.0167 that is about
		// 0.0133 per frame, so roughly 60 frames. The loop exits once the value drops below the
		// minimum, and the value is then set exactly to it.
		float value = (_TransparencyMaxValue - _TransparencyMinValue) / _TransparencyTime;
		float nowValue = _TransparencyMaxValue;

		// The first step waits one frame after EnableShader has applied full opacity.
		yield return 0;

		while (nowValue >= _TransparencyMinValue)
		{
			if(SingletonByMonoBehaviour<TimeController>.HasInstance() == false)
			{
				yield break;
			}
			nowValue -= value * SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			PropertyBlock.SetFloat(_TransparencyBlock, nowValue);

			SetProperyBlock();
			yield return 0;
		}

		// 指定した値にする
		PropertyBlock.SetFloat(_TransparencyBlock, _TransparencyMinValue);
		SetProperyBlock();
		OnEnabledShader();
	}

	private IEnumerator TransitionDefault()
	{
		float value = (_TransparencyMaxValue - _TransparencyMinValue) / _TransparencyTime;
		float nowValue = _TransparencyMinValue;

		yield return 0;

		while (nowValue <= _TransparencyMaxValue)
		{
			if(SingletonByMonoBehaviour<TimeController>.HasInstance() == false)
			{
				yield break;
			}
			nowValue += value * SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			PropertyBlock.SetFloat(_TransparencyBlock, nowValue);

			SetProperyBlock();
			yield return 0;
		}

		// 指定した値にする
		PropertyBlock.SetFloat(_TransparencyBlock, _TransparencyMaxValue);
		SetProperyBlock();
		OnDisableShader();
	}

	protected override void EnableShader()
	{
		// IsMoment is cleared on each enable, so an instant hide applies only if it is set after
		// enabling.
		_IsMoment = false;
		SetShader(_StealthShader);

		// Clearing the block also drops any effect color set earlier through SetEffectColor.
		PropertyBlock.Clear();
		SetEnablekeyword("_RimColor");
		SetEnablekeyword("_EffectColor");

		PropertyBlock.SetColor(_RimColorBlock, UseColor);
		PropertyBlock.SetFloat(_TransparencyBlock, _TransparencyMaxValue);
		SetProperyBlock();

		if(_Coroutine != null)
		{
			Target.StopCoroutine(_Coroutine);
			_Coroutine = null;
		}
		_Coroutine = Target.StartCoroutine(TransitionStealth());
	}

	protected override void DisableShader()
	{
		if(_Coroutine != null)
		{
			Target.StopCoroutine(_Coroutine);
			_Coroutine = null;
		}
		// TransitionDefault always starts from the minimum, so a stealth fade stopped partway
		// jumps to 0.2 before fading back up.
		PropertyBlock.SetFloat(_TransparencyBlock, _TransparencyMinValue);
		if (_IsMoment == false)
		{
			_Coroutine = Target.StartCoroutine(TransitionDefault());
		}
		else
		{
			PropertyBlock.SetFloat(_TransparencyBlock, _TransparencyMaxValue);
			SetProperyBlock();
			OnDisableShader();
		}

	}

	public override void Initialize(CharacterCore chara)
	{
		base.Initialize(chara);

		// The property ids are resolved once here and reused for every block write.
		_RimColorBlock = Shader.PropertyToID("_RimColor");
		_TransparencyBlock = Shader.PropertyToID("_Transparency");

		_Team = chara.OwnTeam;
		_StealthShader = Shader.Find("Mobile/solmelix/Character/Metallic Specular Stealth Transparent");
	}
}
