/*
 * Lays out a list of child interface elements inside one rect and draws each one with its own
 * renderer. For each child, the renderer class is looked up by name through TODX type data and a
 * new instance is created, and its DoOnGUI gets the child's sub-rect plus the same unit, origin
 * unit, text size flag and click callback. Horizontal grids first place the leading run of square
 * children from the left, then share the remaining strip among the others by slot size. Vertical
 * grids split the whole rect into rows by slot size.
 */
using System;
using UnityEngine;
using InGameGUI;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderGrid : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderGrid()
        {
        }
        protected override void OnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
            TInterfaceBuilderGrid interfaceBuilderCast = interfaceBuilder as TInterfaceBuilderGrid;

            // A zero BackgroundImage means no background; any other value is drawn before the
            // children, so it sits behind them.
            if (interfaceBuilderCast.BackgroundImage != 0)
            {
                THelperGUI.Image(rect, interfaceBuilderCast.BackgroundImage);
            }

            // With more than one child, each child is given a minimum of 1 line; a single child
            // keeps the caller's minNbLine.
            int minNbLine2 = minNbLine;
            if (interfaceBuilderCast.ElementList.Count > 1)
            {
                minNbLine2 = 1;
            }

            if (interfaceBuilderCast.IsHorizontal)
            {
                Rect newRect = THelperRect.GridRect(rect, 1, minNbLine, 0, 0, 0);

                // we make the squares first
                int i;
                // Only a leading run of squares is handled here. The loop stops at the first
                // non-square, so a square that comes after it is laid out as an ordinary slot in
                // the loops below.
                for (i = 0; i < interfaceBuilderCast.ElementList.Count && interfaceBuilderCast.ElementList[i].IsSquare(); ++i)
                {

                    // A fresh renderer is created for every child on every call; nothing is cached
                    // between frames.
                    TODXTypeData typeData = TODX.GetSingleton().GetTypeData(interfaceBuilderCast.ElementList[i].ConcreteInterfaceBuilderClassName);
                    TConcreteInterfaceBuilder concreteInterfaceBuilder =
                        typeData.CreateObject<TConcreteInterfaceBuilder>(true);

                    // The out argument overwrites newRect, so each following square and the slot
                    // loops below use the rect SubRectSquaredLeft hands back.
                    concreteInterfaceBuilder.DoOnGUI(THelperRect.SubRectSquaredLeft(newRect, out newRect), unit, interfaceBuilderCast.ElementList[i], originUnitOrNull, minNbLine2, isSmallText, actionToLaunchOnClickOrNull);
                }

                // we compute the sum of the slot size
                int sumSlotSize = i;
                // sumSlotSize starts at i and i is subtracted again where it is used, so only the
                // non-square children count, each as 1 plus its AdditionalSlotSize.
                for (int i2 = i; i2 < interfaceBuilderCast.ElementList.Count; ++i2)
                {

                    sumSlotSize += (1 + interfaceBuilderCast.ElementList[i2].AdditionalSlotSize);

                }

                // make the other not-squares
                int j = i;
                for (int i2 = i; i2 < interfaceBuilderCast.ElementList.Count; ++i2)
                {
                    TODXTypeData typeData = TODX.GetSingleton().GetTypeData(interfaceBuilderCast.ElementList[i2].ConcreteInterfaceBuilderClassName);
                    TConcreteInterfaceBuilder concreteInterfaceBuilder =
                        typeData.CreateObject<TConcreteInterfaceBuilder>(true);

                    // Example: two squares, then children with AdditionalSlotSize 0 and 2 give
                    // sumSlotSize 2+1+3=6, so the total passed is 6-2=4. The first child gets
                    // offset 0 and span 1, the second offset 1 and span 3.
                    concreteInterfaceBuilder.DoOnGUI(THelperRect.GridRect(newRect, sumSlotSize-i, 1, 0, j-i, 0, 1 + interfaceBuilderCast.ElementList[i2].AdditionalSlotSize, 1), unit, interfaceBuilderCast.ElementList[i2], originUnitOrNull, minNbLine2, isSmallText, actionToLaunchOnClickOrNull);

                    j += (1 + interfaceBuilderCast.ElementList[i2].AdditionalSlotSize);
                }

            }
            else
            {
                int sumSlotSize = 0;
                for (int i = 0; i < interfaceBuilderCast.ElementList.Count; ++i)
                {
                    sumSlotSize += (1 + interfaceBuilderCast.ElementList[i].AdditionalSlotSize);
                }

                // y is the running slot offset. For slot sizes 0, 1 and 0 the total is 4, and the
                // children start at 0, 1 and 3 with spans 1, 2 and 1.
                int y = 0;
                for (int i = 0; i < interfaceBuilderCast.ElementList.Count; ++i)
                {
                    TODXTypeData typeData = TODX.GetSingleton().GetTypeData(interfaceBuilderCast.ElementList[i].ConcreteInterfaceBuilderClassName);
                    TConcreteInterfaceBuilder concreteInterfaceBuilder =
                        typeData.CreateObject<TConcreteInterfaceBuilder>(true);

                    concreteInterfaceBuilder.DoOnGUI(THelperRect.GridRect(rect, 1, sumSlotSize, 0, 0, y, 1, 1 + interfaceBuilderCast.ElementList[i].AdditionalSlotSize), unit, interfaceBuilderCast.ElementList[i], originUnitOrNull, minNbLine2, isSmallText, actionToLaunchOnClickOrNull);
                    y += (1 + interfaceBuilderCast.ElementList[i].AdditionalSlotSize);
                }

            }
        }
    }
}
