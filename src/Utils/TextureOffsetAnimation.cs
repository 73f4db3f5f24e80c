using UnityEngine;
using DG.Tweening;

namespace Assets.Code.Utils
{
	public class TextureOffsetAnimation : MonoBehaviour
	{
		public Vector2 endValue;
		public float duration;

		internal void Awake()
		{
			var mat = GetComponent<Renderer>().material;
			DOTween.To(() => mat.mainTextureOffset, v => mat.mainTextureOffset = v, endValue, duration)
				.SetEase(Ease.Linear)
				.SetLoops(-1);
		}
	}
}
