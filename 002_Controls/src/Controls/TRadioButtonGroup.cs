/*
 * Draws a set of entries, of which at most one is selected. Each entry is an item of type T, a
 * title function and a rect, and clicking an unselected entry selects it and passes its item to
 * the callback. AddButton appends to m_RadioButtonList. Each OnGUI copies that list into
 * m_RadioButtonList2 and draws from the copy, and BoundingRect reads the copy, so it reflects the
 * last drawn state. Once any entry lies outside the control's rect, drawing goes through a scroll
 * view over the merged area, which touch drag also scrolls.
 */
namespace Controls
{
    using Client;
    using Client.Particle;
    using Common;
    using Common.Generic;
    using Common.Geom;
    using InGameGUI;
    using Message.Ressource;
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class TRadioButtonGroup<T> : TControl where T: class
    {
        private TList<TTriplet<T, Func<string>, Rect>> m_RadioButtonList;
        private TList<TTriplet<T, Func<string>, Rect>> m_RadioButtonList2;
        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        private int m_SelectedIndice = -1;
        private Action<T> m_ActionOnSelected;
        private bool m_NeedScrollView;
        /// <summary>
        /// This is the union of the control's rect and every entry rect that falls outside it. It
        /// serves as the scroll view's content area.
        /// </summary>
        private Rect m_MergedRect;
        private Vector2 m_ScrollPosition;

        public TRadioButtonGroup(Rect rect, Action<T> actionOnSelected) : base(rect)
        {
            this.m_ActionOnSelected = actionOnSelected;
            this.m_RadioButtonList = new TList<TTriplet<T, Func<string>, Rect>>();
            this.m_RadioButtonList2 = new TList<TTriplet<T, Func<string>, Rect>>();
            this.m_MergedRect = rect;
        }

        public override void Translate(Vector2 translate)
        {
            base.Translate(translate);
            this.m_MergedRect = THelperRect.Translate(this.m_MergedRect, translate);
        }

        public void AddButton(T control, string title, Rect rect)
        {
            // The title is captured in a closure that returns the same string every time.
            this.AddButton(control, () => title, rect);
        }

        public void AddButton(T control)
        {
            // This form gives the entry a null title, so OnGUI draws a highlight box or a
            // transparent click area around the item instead of a titled button. The item must be
            // a TControl, since its MyRect is read here.
            this.AddButton(control, () => null, (control as TControl).MyRect);
        }

        private void AddButton(T control, Func<string> titleFunc, Rect rect)
        {
            this.m_RadioButtonList.Add(new TTriplet<T, Func<string>, Rect>(control, titleFunc, rect));
            // An entry not wholly inside the control's rect turns scrolling on and widens the
            // content area to cover it.
            if (!THelperRect.Contains(base.MyRect, rect))
            {
                this.m_NeedScrollView = true;
                this.m_MergedRect = THelperRect.Merge(this.m_MergedRect, rect);
            }
        }

        public Rect BoundingRect()
        {
            // Returns the union of the entry rects from the last drawn snapshot. Before the first
            // draw, or after Clear, it returns the control's own rect.
            if (this.m_RadioButtonList2.Count > 0)
            {
                Rect r = this.m_RadioButtonList2[0].Third;
                for (int i = 0; i < this.m_RadioButtonList2.Count; i++)
                {
                    TTriplet<T, Func<string>, Rect> triplet = this.m_RadioButtonList2[i];
                    r = THelperRect.Merge(r, triplet.Third);
                }
                return r;
            }
            return base.MyRect;
        }

        public void Clear()
        {
            // Both lists and the content area are reset. The selected index and scroll position
            // are kept.
            this.m_RadioButtonList = new TList<TTriplet<T, Func<string>, Rect>>();
            this.m_RadioButtonList2 = new TList<TTriplet<T, Func<string>, Rect>>();
            this.m_MergedRect = base.MyRect;
        }

        protected override void OnGUI()
        {
            // The snapshot is refreshed from the registered list at the start of every frame.
            this.m_RadioButtonList2.Clear();
            this.m_RadioButtonList2.AddRange(this.m_RadioButtonList);
            bool useScroll = false;
            if (this.m_NeedScrollView)
            {
                this.m_ScrollPosition = GUI.BeginScrollView(base.MyRect, this.m_ScrollPosition, this.m_MergedRect);
                // While the first touch moves, its vertical delta is added to the scroll position,
                // so dragging scrolls as well as the scroll bar.
                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        this.m_ScrollPosition.y += Input.GetTouch(0).deltaPosition.y;
                    }
                }
                useScroll = true;
            }
            for (int i = 0; i < this.m_RadioButtonList2.Count; i++)
            {
                TTriplet<T, Func<string>, Rect> item = this.m_RadioButtonList2[i];
                if (this.m_SelectedIndice == i)
                {
                    // The selected entry is drawn with GUI disabled so it can't be clicked. The
                    // previous enabled state is restored afterwards.
                    bool isEnabled = GUI.enabled;
                    THelperGUI.SetIsEnabled(false);
                    // An untitled selected entry gets a yellow area with a box inset by one pixel,
                    // and the control is drawn on top. A titled one draws the control first and
                    // then a button in the "SelectedButton" style over it.
                    if (item.Second() == null)
                    {
                        THelperGUI.ColoredArea(item.Third, Common.Geom.TColor.Yellow);
                        THelperGUI.Box(THelperRect.Grow(item.Third, -1f));
                        if (item.First is TControl)
                        {
                            (item.First as TControl).DoOnGUI();
                        }
                    }
                    else
                    {
                        if (item.First is TControl)
                        {
                            (item.First as TControl).DoOnGUI();
                        }
                        THelperGUI.Button(item.Third, item.Second(), "SelectedButton");
                    }
                    THelperGUI.SetIsEnabled(isEnabled);
                }
                else
                {
                    bool isClicked;
                    if (item.Second() == null)
                    {
                        // For an untitled entry, a transparent button covering its rect catches
                        // the click, and the control is drawn over that button.
                        isClicked = THelperGUI.Button(item.Third, TImageConst.Transparent);
                        if (item.First is TControl)
                        {
                            (item.First as TControl).DoOnGUI();
                        }
                    }
                    else
                    {
                        if (item.First is TControl)
                        {
                            (item.First as TControl).DoOnGUI();
                        }
                        isClicked = THelperGUI.Button(item.Third, item.Second());
                    }
                    if (isClicked)
                    {
                        this.SelectByIndice(i);
                    }
                }
            }
            if (useScroll)
            {
                GUI.EndScrollView();
            }
        }

        public void SelectByIndice(int indice)
        {
            // Only an actual change fires the callback. A negative index reports default(T), which
            // is null because T is a class.
            if (this.m_SelectedIndice != indice)
            {
                this.m_SelectedIndice = indice;
                if (this.m_SelectedIndice >= 0)
                {
                    // The item is read from the registered list, not from the drawn snapshot.
                    this.m_ActionOnSelected(this.m_RadioButtonList[this.m_SelectedIndice].First);
                }
                else
                {
                    this.m_ActionOnSelected(default(T));
                }
            }
        }

        public int Count =>
            this.m_RadioButtonList.Count;

        public int SelectedIndice
        {
            get => 
                this.m_SelectedIndice;
            // Setting the index here does not fire the callback.
            set
            {
                this.m_SelectedIndice = value;
            }
        }

        /// <summary>
        /// This requires a non-negative selected index that is within the list.
        /// </summary>
        public T SelectedItem =>
            this.m_RadioButtonList[this.m_SelectedIndice].First;

    }
}
