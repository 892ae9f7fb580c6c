/*
 * Serializable enum naming three sticker sizes, Small through Large.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace Daltara.Stickers
{
	[Serializable]
	public enum StickerSize
	{
		Small, Medium, Large
	}
}
