/*
 * Loops the renderer's main texture offset linearly toward endValue over each duration, without
 * end; destroying the object stops the tween.
 */
using UnityEngine;
using DG.Tweening;

namespace Assets.Code.Utils
{
	public class TextureOffsetAnimation : MonoBehaviour
	{
		public Vector2 endValue;
		public float duration;

		Material mat;
		Tweener tween;

		internal void Awake()
		{
			mat = GetComponent<Renderer>().material;
			tween = DOTween.To(() => mat.mainTextureOffset, v => mat.mainTextureOffset = v, endValue, duration)
				.SetEase(Ease.Linear)
				.SetLoops(-1);
		}

		internal void OnDestroy()
		{
			tween.Kill();
			// Renderer.material gave this object its own material copy.
			Destroy(mat);
		}
	}
}
