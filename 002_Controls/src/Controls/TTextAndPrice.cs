/*
 * Draws a price row: optional text, the price right-aligned, and a square currency icon at the
 * right edge, in diamond, euro or gold style. The static Draw overloads can be called without an
 * instance. The int overload formats the number and forwards to the string overload, and OnGUI
 * forwards the stored readonly fields.
 */
namespace Controls
{
    using InGameGUI;
    using Loader;
    using Message.Ressource;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class TTextAndPrice : TControl
    {
        public readonly string Text;
        public readonly int Price;
        public readonly bool IsDiamond;
        public readonly bool IsEuro;

        public TTextAndPrice(Rect rect, string text, int price, bool isDiamond, bool isEuro = false) : base(rect)
        {
            this.Text = text;
            this.Price = price;
            this.IsDiamond = isDiamond;
            this.IsEuro = isEuro;
        }

        public static void Draw(Rect rect, string text, string priceAsString, bool isDiamond, bool isEuro = false)
        {
            Rect rect2;
            // rect3 gets the square icon on the right and rect2 the remaining area for text.
            Rect rect3 = THelperRect.SubRectSquaredRight(rect, out rect2);
            // With text, the left half shows the text and the next 45% the price. Without text,
            // the price takes 95%. Diamond style wins over euro when both flags are set.
            if (text != null)
            {
                THelperGUI.Label(THelperRect.SubRect(rect2, 0f, 0f, 0.5f, 1f), text);
                if (isDiamond)
                {
                    THelperGUI.LabelRightAligned(THelperRect.SubRect(rect2, 0.5f, 0f, 0.45f, 1f), priceAsString, "LegendaryText");
                }
                else if (isEuro)
                {
                    THelperGUI.LabelRightAligned(THelperRect.SubRect(rect2, 0.5f, 0f, 0.45f, 1f), priceAsString);
                }
                else
                {
                    THelperGUI.LabelRightAligned(THelperRect.SubRect(rect2, 0.5f, 0f, 0.45f, 1f), priceAsString, "CursedText");
                }
            }
            else if (isDiamond)
            {
                THelperGUI.LabelRightAligned(THelperRect.SubRect(rect2, 0f, 0f, 0.95f, 1f), priceAsString, "LegendaryText");
            }
            else if (isEuro)
            {
                THelperGUI.LabelRightAligned(THelperRect.SubRect(rect2, 0f, 0f, 0.95f, 1f), priceAsString);
            }
            else
            {
                THelperGUI.LabelRightAligned(THelperRect.SubRect(rect2, 0f, 0f, 0.95f, 1f), priceAsString, "CursedText");
            }
            // The icon follows the same precedence: diamond, then euro, then gold.
            if (isDiamond)
            {
                THelperGUI.Image(rect3, TConst.GetSingleton().Image.Unit.DiamondIcon);
            }
            else if (isEuro)
            {
                THelperGUI.Image(rect3, TConst.GetSingleton().Image.Editor.EuroIcon);
            }
            else
            {
                THelperGUI.Image(rect3, TConst.GetSingleton().Image.Unit.GoldIcon);
            }
        }

        public static void Draw(Rect rect, string text, int price, bool isDiamond, bool isEuro = false)
        {
            string str = price.ToString();
            // Only exact multiples of one million are shortened. 3000000 becomes "3" in the
            // translated "{0} Million" text, while 1500000 stays as digits.
            if ((price >= 0xf4240) && ((price % 0xf4240) == 0))
            {
                str = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} Million", new object[] { (price / 0xf4240).ToString() });
            }
            Draw(rect, text, str, isDiamond, isEuro);
        }

        protected override void OnGUI()
        {
            Draw(base.MyRect, this.Text, this.Price, this.IsDiamond, this.IsEuro);
        }
    }
}
