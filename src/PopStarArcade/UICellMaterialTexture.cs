/*
 * Sets one material texture from the star type of the nearest parent PSACell: star cells pick from
 * starTextures, other cells from noStarTextures, both indexed by starType - 1. Update re-applies
 * it whenever the star type changes, and OnDisable puts back the texture found in Awake.
 */
namespace PopStarArcade
{
	using UnityEngine;

	public class UICellMaterialTexture : MonoBehaviour
	{
		public Texture[] starTextures = new Texture[0];
		public Texture[] noStarTextures = new Texture[0];
		public string materialTextureName;

		private int mStarType;
		private Texture mOriginalTexture;
		protected PSACell mCell;
		protected Renderer mRenderer;
		protected Material mMaterial;

		protected virtual void Awake()
		{
			mRenderer = renderer;

			if (mRenderer == null)
			{
				// Without a renderer there is no material to change, so the component turns itself
				// off.
				enabled = false;
				return;
			}

			// Unity's renderer.material returns this renderer's own material instance, so changing
			// it does not touch other renderers.
			mMaterial = mRenderer.material;

			if (mMaterial != null)
			{
				mOriginalTexture = mMaterial.GetTexture(materialTextureName);
			}
		}

		protected virtual void OnEnable()
		{
			// The search starts at the parent.
			mCell = NGUITools.FindInParents<PSACell>(transform.parent);
			if (mCell == null)
			{
				enabled = false;
				return;
			}

			RefreshCellInfo();
		}

		protected virtual void OnDisable()
		{
			if (mMaterial != null)
			{
				mMaterial.SetTexture(materialTextureName, mOriginalTexture);
			}
		}

		protected virtual void Update()
		{
			if (mCell == null)
			{
				return;
			}

			if (mStarType != mCell.cellInfo.starType)
			{
				RefreshCellInfo();
			}
		}

		public void RefreshCellInfo()
		{
			mStarType = mCell.cellInfo.starType;
			Texture texture;
			if (mCell.cellInfo.cellType == GameCellType.Star)
			{
				// starType 3 with five textures picks index 2; starType 0, or above the array
				// length, sets no texture.
				texture = (mStarType > 0 && mStarType - 1 < starTextures.Length) ? starTextures[mStarType - 1] : null;
			}
			else
			{
				texture = (mStarType > 0 && mStarType - 1 < noStarTextures.Length) ? noStarTextures[mStarType - 1] : null;
			}
			mMaterial.SetTexture(materialTextureName, texture);
		}
	}
}
