/*
 * Builds a minimap texture that shows which parts of one campaign map have been explored, and
 * draws it. The compressed explored map is decompressed and read one bit per pixel, row by row,
 * into a square texture whose side is the granularity from the debug config. Init must run before
 * the first OnGUI, because it creates the minimap that OnGUI draws. The texture is owned here and
 * destroyed when the control is removed.
 */
using Canvas;
using Client.Service;
using Common.Compress;
using Common.Lib;
using InGameDebug;
using Message.Avatar;
using UnityEngine;
using InGameGUI;

namespace Controls.OutGame
{
	public class TFogOfWarViewer: TControl
	{
		/// <summary>
		/// Source of the compressed explored bits, the map id, and the world size handed to the
		/// minimap.
		/// </summary>
		private TMsgStructCampaignMap m_MsgStructCampaignMap;
		/// <summary>
		/// Square texture filled by Init and passed to the minimap; OnRemove destroys it.
		/// </summary>
		private Texture2D m_Texture2D;
		private TMinimap m_Minimap;

		public TFogOfWarViewer(Rect rect, TMsgStructCampaignMap msgStructCampaignMap): base(rect)
		{
			m_MsgStructCampaignMap = msgStructCampaignMap;
		}

		public void Init()
		{
			TCompressor l_Compressor = new TCompressor();
			// The result can be null, which the branch below treats as having no exploration data.
			byte[] l_DeCompressed = l_Compressor.DeCompress(m_MsgStructCampaignMap.CompressedExploredMap);
			m_Texture2D = THelperUnity.CreateTexture(TDebugConfig.GetSingleton().FOWGranularity(), TDebugConfig.GetSingleton().FOWGranularity());
			// Explored cells use the manager's COLOR_ZERO; every other cell is painted black.
			Color l_ColorSeen = (Color) THelperUnity.UIntToColor(TFogOfWarManager.COLOR_ZERO);

			if(l_DeCompressed != null)
			{
				// The bits are consumed in the order the loops visit cells, so with a granularity
				// of 64 the first 64 bits fill the first row.
				TBitStreamReader l_BitStreamReader = new TBitStreamReader(l_DeCompressed);
				for (int l_Y = 0; l_Y < TDebugConfig.GetSingleton().FOWGranularity(); l_Y++)
				{
					for (int l_X = 0; l_X < TDebugConfig.GetSingleton().FOWGranularity(); l_X++)
					{
						
						// A stream that ends before all cells are read leaves the remaining cells
						// unexplored instead of failing.
						bool l_WasSeen = (!l_BitStreamReader.EndOfStream && l_BitStreamReader.ReadBit());
						if (l_WasSeen == true)
						{
							// Unity textures have their origin at the bottom-left, so stream row 0
							// lands on texture row G - 1, for example row 63 when G is 64.
							m_Texture2D.SetPixel(l_X, TDebugConfig.GetSingleton().FOWGranularity() - (l_Y + 1), l_ColorSeen);
						}else{
							m_Texture2D.SetPixel(l_X, TDebugConfig.GetSingleton().FOWGranularity() - (l_Y + 1), Color.black);
						}
					}
				}
			}else{
				//no info
				for (int l_Y = 0; l_Y < TDebugConfig.GetSingleton().FOWGranularity(); l_Y++)
				{
					for (int l_X = 0; l_X < TDebugConfig.GetSingleton().FOWGranularity(); l_X++)
					{
						m_Texture2D.SetPixel(l_X, TDebugConfig.GetSingleton().FOWGranularity() - (l_Y + 1), Color.black);
					}
				}
			}
			// Uploads the pixels without mipmaps and marks the texture no longer readable, so no
			// SetPixel call can follow this one.
			m_Texture2D.Apply(false, true);
			m_Minimap = new TMinimap(MyRect, m_MsgStructCampaignMap.IdMapVer, m_Texture2D, m_MsgStructCampaignMap.WorldSize);
		}
		protected override void OnGUI()
		{
			m_Minimap.DoOnGUI();
			// With no compressed data, a "?" is drawn over the minimap, which Init has left all
			// black.
			if (m_MsgStructCampaignMap.CompressedExploredMap == null)
			{
				THelperGUI.Label(MyRect, "?", "CursedText");
			}
		}
		public override void OnRemove()
		{
			base.OnRemove();
			// Frees the texture that Init created, since it is not tied to any scene object.
			Object.Destroy(m_Texture2D);
		}
	}
}
