/*
 * Credits tab: a "A Game By" heading, a centered logo and scrolling translated credits text, all
 * built once in the constructor.
 */
using InGameGUI;
using Loader;
using Player;
using UnityEngine;
using Message.Ressource;

namespace Controls
{
	public class TGameCreditsTab : TTab
	{
		public TGameCreditsTab(Rect rect) : base(rect)
		{
			// Layout from the top: heading in the first 10%, logo in the next 10%, and text from
			// 25% to the bottom.
			AddControl(new TLabel(THelperRect.SubRect(rect, 0, 0, 1, 0.1f),TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "A Game By")));
			Rect l_RectLogo = THelperRect.SubRect(rect, 0, 0.1f, 1, 0.1f);
			// The logo square is sized to the band's height and then centered on the band's
			// center.
			Rect l_RectLogoCentered = THelperRect.CenterAt(THelperRect.CreateSquare(0, 0.1f, THelperRect.ToHeightProportion(l_RectLogo.height), 6.327273f), THelperRect.ToWidthProportion(l_RectLogo.center.x), THelperRect.ToHeightProportion(l_RectLogo.center.y));
			AddControl(new TImageViewer(l_RectLogoCentered, TConst.GetSingleton().Image.Editor.LogoWelteLix));
			TScrollViewText l_TextNews = new TScrollViewText(THelperRect.SubRect(rect, 0, 0.25f, 1, 0.75f));	
			
			// The translation key names the credits text, which is shown left-aligned.
			l_TextNews.SetText(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "GameCreditDetails"), "LeftAlignedText");
			AddControl(l_TextNews);
		}
	}
}
