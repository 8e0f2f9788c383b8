/*
 * Shows an interface-builder layout by handing the rectangle and settings to the concrete
 * builder's DoOnGUI. Draw is static so callers can render a builder without creating this control,
 * optionally with an action to run on click.
 */
using System;
using UnityEngine;
using Common.Interface;
using InGameGUI;
using ConcreteInterfaceBuilder;
using TConcreteInterfaceBuilder = ConcreteInterfaceBuilder.TConcreteInterfaceBuilder;

namespace Controls
{
    public class TConcreteInterfaceBuilderViewer : TControl
    {
        private TConcreteInterfaceBuilder m_ConcreteInterfaceBuilder;
        private TInterfaceBuilder m_InterfaceBuilder;
        /// <summary>
        /// Minimum number of lines, passed unchanged to DoOnGUI each frame.
        /// </summary>
        private Int32 m_MinNbLine;
        private Boolean m_IsSmallText;

        public TConcreteInterfaceBuilderViewer(Rect rect, TConcreteInterfaceBuilder concreteInterfaceBuilder, TInterfaceBuilder interfaceBuilder, int minNbLine, Boolean isSmallText = false)
            : base(rect)
        {
            this.m_ConcreteInterfaceBuilder = concreteInterfaceBuilder;
            this.m_InterfaceBuilder = interfaceBuilder;
            this.m_MinNbLine = minNbLine;
            this.m_IsSmallText = isSmallText;
        }

        protected override void OnGUI()
        {
            // The control itself never supplies a click action, so null is passed.
            Draw(MyRect, m_InterfaceBuilder, m_ConcreteInterfaceBuilder, m_MinNbLine, m_IsSmallText, null);
        }

        public static void Draw(Rect rect, TInterfaceBuilder interfaceBuilder, TConcreteInterfaceBuilder concreteInterfaceBuilder, Int32 minNbLine, Boolean isSmallText, Action actionToLaunchOnClickOrNull)
        {
            // The two null arguments are fixed by this method, so callers cannot set them.
            concreteInterfaceBuilder.DoOnGUI(rect, null, interfaceBuilder, null, minNbLine, isSmallText, actionToLaunchOnClickOrNull);
        }
    }
}
