/*
 * Sprite setters called with a telegram whose Parameter is a comma-separated list. Each method
 * splits that list and applies the fields, in order, to the UISprite on this object: an atlas
 * taken from a GameObject found by name, a sprite name and, for the BG variants, a depth.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using UnityEngine;

public class AdvCharacterSettings : MonoBehaviour
{
		public void SetAtlas(VALVORIASendMessageTelegram args)
		{
				var arg = args.Parameter.Split(',');
				var atlasobj = GameObject.Find(arg[0]);
				// If no GameObject has the name in the first field, Find returns null and this
				// line throws before the sprite is touched.
				UIAtlas atlas = (UIAtlas)atlasobj.GetComponent("UIAtlas");
				UISprite sprite = (UISprite)this.GetComponent("UISprite");
				sprite.atlas = atlas;
				sprite.spriteName= arg[1];
		}

		public void SetSpriteName(VALVORIASendMessageTelegram args)
		{
				var arg = args.Parameter.Split(',');
				UISprite sprite = (UISprite)this.GetComponent("UISprite");
				sprite.spriteName = arg[0];
		}

		public void SetBGParam(VALVORIASendMessageTelegram args)
		{
				var arg = args.Parameter.Split(',');
				UISprite sprite = (UISprite)this.GetComponent("UISprite");
				sprite.spriteName = arg[0];
				// int.Parse throws on a non-numeric second field, and a list with only one field
				// throws on the index.
				sprite.depth = int.Parse(arg[1]);
		}

		public void SetBGAtlas(VALVORIASendMessageTelegram args)
		{
				var arg = args.Parameter.Split(',');
				var atlasobj = GameObject.Find(arg[0]);
				UIAtlas atlas = (UIAtlas)atlasobj.GetComponent("UIAtlas");
				UISprite sprite = (UISprite)this.GetComponent("UISprite");
				sprite.atlas = atlas;
				sprite.spriteName= arg[1];
				sprite.depth = int.Parse(arg[2]);
		}
}
