/*
 * Keeps a list of tab pages, each with a header of type T, and draws a row, a column or a grid of
 * header buttons that switch which page is shown. AddTab appends an item and throws away any
 * existing buttons. OnGUI then rebuilds them lazily through CreateTabButtons_IFN, which works out
 * each button's rect and hands it to the subclass's CreateButton. A click only records the new
 * index; the next OnGUI sees that it differs from m_LastSelectedIndice, swaps the shown page,
 * rebuilds every button so the selected look moves, calls OnShow and reports the page to the
 * callback. Buttons and pages both live in the base control list.
 */
namespace Controls
{
    using Common.Generic;
    using InGameGUI;
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public abstract class TAbstractTabViewer<T> : TControlWithControlList
    {
        private TList<Controls.TTabItem<T>> m_TabList;
        /// <summary>
        /// Defaults to 0. Because m_LastSelectedIndice starts at -1, the first OnGUI treats tab 0
        /// as newly selected.
        /// </summary>
        private int m_SelectedIndice;
        private int m_LastSelectedIndice;
        private Action<TControl> m_ActionOnTabSelected;
        private bool m_IsHorizontal;
        private bool m_IsSpecificButtonRect;
        private Rect m_SpecificButtonRect;
        /// <summary>
        /// Read only in grid mode, where it is a divisor, so it must be greater than zero there.
        /// </summary>
        private int m_NbColumn;

        public TAbstractTabViewer(Rect rect, bool isHorizontal, Action<TControl> actionOnTabSelected) : base(rect)
        {
            this.m_TabList = new TList<Controls.TTabItem<T>>();
            // Set to -1 so that it differs from the default selected index 0. This forces the
            // first OnGUI to add tab 0's page and fire the callback.
            this.m_LastSelectedIndice = -1;
            this.m_ActionOnTabSelected = actionOnTabSelected;
            this.m_IsHorizontal = isHorizontal;
            this.m_IsSpecificButtonRect = false;
        }

        public TAbstractTabViewer(Rect rect, Rect specificButtonRect, int nbColumn, Action<TControl> actionOnTabSelected) : base(rect)
        {
            this.m_TabList = new TList<Controls.TTabItem<T>>();
            this.m_LastSelectedIndice = -1;
            this.m_ActionOnTabSelected = actionOnTabSelected;
            this.m_SpecificButtonRect = specificButtonRect;
            // Grid mode takes precedence in layout and TabRect, so m_IsHorizontal is left at false
            // and never consulted.
            this.m_IsSpecificButtonRect = true;
            this.m_NbColumn = nbColumn;
        }

        public void AddTab(T header, TTab tab, bool isEnabled)
        {
            // A string header's width weight is its length, so "Inventory" (9) gets three times
            // the width of "Map" (3) in proportional layout. Headers of any other type weigh 1.
            if (header is string)
            {
                this.m_TabList.Add(new Controls.TTabItem<T>(header, tab, null, isEnabled, (header as string).Length));
            }
            else
            {
                this.m_TabList.Add(new Controls.TTabItem<T>(header, tab, null, isEnabled, 1));
            }
            // Dropping the buttons makes the next OnGUI rebuild all of them for the new tab count.
            this.RemoveTabButtons_IFN();
        }

        protected abstract TControl CreateButton(Rect rect, T t, bool isEnabled, bool isSelected, Action actionOnClick);
        private void CreateTabButtons_IFN()
        {
            // Buttons are either all built or all null, so checking the first one decides. This
            // indexes item 0, so at least one tab must be added before the viewer is drawn.
            if (this.m_TabList[0].m_Control == null)
            {
                // num is the total width weight of all tabs. It is used as the column count of the
                // proportional layout.
                int num = 0;
                for (int i = 0; i < this.m_TabList.Count; i++)
                {
                    Controls.TTabItem<T> item = this.m_TabList[i];
                    num += item.m_RelativeWidth;
                }
                int num3 = 0;
                for (int j = 0; j < this.m_TabList.Count; j++)
                {
                    Controls.TTabItem<T> item2 = this.m_TabList[j];
                    Rect rect = new Rect();
                    if (this.m_IsSpecificButtonRect)
                    {
                        // The row count is the ceiling of Count / NbColumn: 7 tabs in 3 columns
                        // give 2 + 1 = 3 rows. Tab j sits in column j % 3 and row j / 3, so j = 4
                        // goes to column 1, row 1.
                        int num5 = this.m_TabList.Count / this.m_NbColumn;
                        if ((this.m_TabList.Count % this.m_NbColumn) != 0)
                        {
                            num5++;
                        }
                        rect = THelperRect.GridRect(this.m_SpecificButtonRect, this.m_NbColumn, num5, 0.01f, j % this.m_NbColumn, j / this.m_NbColumn);
                    }
                    else if (this.m_IsHorizontal)
                    {
                        Rect rect2 = new Rect(base.MyRect.xMin, base.MyRect.yMin, base.MyRect.width, THelperRect.ButtonHeight);
                        // If each tab would get more than 200 pixels, all tabs get equal widths.
                        // Otherwise each tab spans m_RelativeWidth weight units starting at offset
                        // num3. With weights 9 and 3, the second tab starts at unit 9 of 12 and
                        // spans 3.
                        if ((base.MyRect.width / ((float) this.m_TabList.Count)) > 200f)
                        {
                            rect = THelperRect.GridRect(rect2, this.m_TabList.Count, 1, 0.001f, j, 0);
                        }
                        else
                        {
                            rect = THelperRect.GridRect(rect2, num, 1, 0.001f, num3, 0, item2.m_RelativeWidth, 1);
                        }
                        num3 += item2.m_RelativeWidth;
                    }
                    else
                    {
                        // In vertical mode the buttons stack in a column one ButtonWidth wide
                        // along the control's left edge.
                        Rect containerGrid = new Rect(base.MyRect.xMin, base.MyRect.yMin, THelperRect.ButtonWidth, base.MyRect.height);
                        // The column is shrunk to exactly Count button heights plus gaps of 1% of
                        // the screen height, so a few buttons are not stretched over the full
                        // height. For example, 3 tabs need 3 * ButtonHeight + 2 * 0.01 *
                        // Screen.height.
                        if (containerGrid.height > ((this.m_TabList.Count * THelperRect.ButtonHeight) + (((this.m_TabList.Count - 1) * 0.01f) * Screen.height)))
                        {
                            containerGrid.height = (this.m_TabList.Count * THelperRect.ButtonHeight) + (((this.m_TabList.Count - 1) * 0.01f) * Screen.height);
                        }
                        rect = THelperRect.GridRect(containerGrid, 1, this.m_TabList.Count, 0.01f, 0, j);
                    }
                    // The loop index is copied because a C# for loop shares one variable across
                    // iterations. Capturing j directly would give every click handler the final
                    // value of j.
                    int indice = j;
                    TControl control = this.CreateButton(rect, item2.m_T, item2.m_IsEnabled, this.m_SelectedIndice == j, delegate {
                        this.m_SelectedIndice = indice;
                    });
                    base.AddControl(control);
                    item2.m_Control = control;
                }
            }
        }

        protected override void OnGUI()
        {
            this.CreateTabButtons_IFN();
            // This branch runs only when a click or the SelectedIndice setter has changed the
            // index since the last frame.
            if (this.m_LastSelectedIndice != this.m_SelectedIndice)
            {
                if (this.m_LastSelectedIndice >= 0)
                {
                    // The previous page is removed before the new one is added, so only one page
                    // is in the control list at a time.
                    base.RemoveControl(this.m_TabList[this.m_LastSelectedIndice].m_Tab);
                }
                base.AddControl(this.m_TabList[this.m_SelectedIndice].m_Tab);
                this.m_LastSelectedIndice = this.m_SelectedIndice;
                // The buttons are rebuilt because each button's selected look is fixed when
                // CreateButton makes it.
                this.RemoveTabButtons_IFN();
                this.CreateTabButtons_IFN();
                this.m_TabList[this.m_SelectedIndice].m_Tab.OnShow();
                this.m_ActionOnTabSelected(this.m_TabList[this.m_SelectedIndice].m_Tab);
            }
            // When GUI is globally disabled, the button states are left as they are. Otherwise the
            // selected button is disabled so it can't be clicked again, and each other button
            // follows its tab's enabled flag.
            if (GUI.enabled)
            {
                for (int i = 0; i < this.m_TabList.Count; i++)
                {
                    Controls.TTabItem<T> item = this.m_TabList[i];
                    item.m_Control.IsEnabled = (i != this.m_SelectedIndice) && item.m_IsEnabled;
                }
            }
            base.DrawControls();
        }

        private void RemoveTabButtons_IFN()
        {
            for (int i = 0; i < this.m_TabList.Count; i++)
            {
                Controls.TTabItem<T> item = this.m_TabList[i];
                if (item.m_Control != null)
                {
                    base.RemoveControl(item.m_Control);
                    item.m_Control = null;
                }
            }
        }

        public int SelectedIndice
        {
            // The setter only records the index; the page switches on the next OnGUI. There is no
            // range check, so the value must index an existing tab.
            get => 
                this.m_SelectedIndice;
            set
            {
                this.m_SelectedIndice = value;
            }
        }

        public TTab SelectedTabOrNull
        {
            get
            {
                // Only a negative index yields null.
                if (this.m_SelectedIndice >= 0)
                {
                    return this.m_TabList[this.m_SelectedIndice].m_Tab;
                }
                return null;
            }
        }

        public int TabCount =>
            this.m_TabList.Count;

        public Rect TabRect
        {
            // The area left for page content: the whole rect in grid mode, the part below the
            // button strip when horizontal, and the part right of the button column when vertical.
            get
            {
                if (this.m_IsSpecificButtonRect)
                {
                    return base.MyRect;
                }
                if (this.m_IsHorizontal)
                {
                    return new Rect(base.MyRect.xMin, base.MyRect.yMin + THelperRect.ButtonHeight, base.MyRect.width, base.MyRect.height - THelperRect.ButtonHeight);
                }
                return new Rect(base.MyRect.xMin + THelperRect.ButtonWidth, base.MyRect.yMin, base.MyRect.width - THelperRect.ButtonWidth, base.MyRect.height);
            }
        }
    }
}
