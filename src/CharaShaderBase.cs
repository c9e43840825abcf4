/*
 * Base for character shader modes. Initialize collects every Renderer under the character,
 * inactive ones included, and one shared MaterialPropertyBlock. Subclasses then change the shader,
 * keywords and block values through the protected helpers. The Enable setter calls EnableShader or
 * DisableShader only when the value actually changes, and Initialize must run before Enable or any
 * helper is used.
 */
using UnityEngine;

public abstract class CharaShaderBase
{
	private MaterialPropertyBlock _PropertyBlock;
	private CharacterCore _Target;
	private Renderer[] _Renderer;
	private int _EffectColor;
	private bool _Enable;

	private System.Action _OnEnabledShader;
	private System.Action _OnDisableShader;

	protected abstract void EnableShader();
	protected abstract void DisableShader();

	protected CharacterCore Target
	{
		get { return _Target; }
	}

	protected MaterialPropertyBlock PropertyBlock
	{
		get
		{
			return _PropertyBlock;
		}
	}


	public bool Enable
	{
		get
		{
			return _Enable;
		}
		set
		{
			// The field is written after the hook runs, so inside EnableShader or DisableShader,
			// Enable still reads the old value.
			if (_Enable == true && value == false)
			{
				DisableShader();
			}
			else if (_Enable == false && value == true)
			{
				EnableShader();
			}
			_Enable = value;
		}
	}

	public System.Action OnEnabledShader
	{
		protected get
		{
			if (_OnEnabledShader == null)
			{
				// An unset callback yields a no-op, so subclasses can invoke it without a null
				// check.
				return () => { };
			}
			return _OnEnabledShader;
		}
		set { _OnEnabledShader = value; }
	}

	public System.Action OnDisableShader
	{
		protected get
		{
			if (_OnDisableShader == null)
			{
				return () => { };
			}
			return _OnDisableShader;
		}
		set { _OnDisableShader = value; }
	}

	protected virtual void SetProperyBlock()
	{
		for (int i = 0; i < _Renderer.Length; ++i)
		{
			if (_Renderer[i] == null)
			{
				continue;
			}
			_Renderer[i].SetPropertyBlock(_PropertyBlock);
		}
	}

	protected void SetShader(Shader shader)
	{
		for (int i = 0; i < _Renderer.Length; ++i)
		{
			if (_Renderer[i] == null)
			{
				continue;
			}
			// Reading Renderer.material gives each renderer its own material instance, so the
			// shader change does not touch the shared asset.
			_Renderer[i].material.shader = shader;
		}
	}

	protected void SetEnablekeyword(string keyword)
	{
		for (int i = 0; i < _Renderer.Length; ++i)
		{
			if (_Renderer[i] == null)
			{
				continue;
			}
			_Renderer[i].material.EnableKeyword(keyword);
		}
	}


	public virtual void Initialize(CharacterCore chara)
	{
		_PropertyBlock = new MaterialPropertyBlock();
		_Target = chara;
		_Renderer = chara.GetComponentsInChildren<Renderer>(true);
		_EffectColor = Shader.PropertyToID("_EffectColor");
	}

	public void SetEffectColor(Color color)
	{
		// Writes into the same block the subclass uses, then pushes the whole block to every
		// renderer.
		_PropertyBlock.SetColor(_EffectColor, color);
		SetProperyBlock();
	}
}
