/*
 * Draws an in-game debug overlay from a lazily built singleton. The constructor registers a fixed
 * list of sections: config editor, log, loading, cache, system, world, perfs, allocations and
 * memory. OnGUI, called each GUI pass, draws the FPS label, a show/hide button, a column of
 * toggles and a filter box, then stacks the visible sections. Every section except Config draws
 * through OnGUIDisplayText, which caches each text per delegate and rebuilds it only after its
 * refresh period. Init_IFN sets the initial shown state, and IsEnabled gates the FPS label and the
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common.RealTime;
using Common.Generic;
using Common.Base;
using UnityEngine;
using InGameGUI;
using Common.Geom;
using System.Collections.Concurrent;
using Loader;

namespace InGameDebug
{
	/// <summary>
	/// In-game debug panel
	/// </summary>
	public class TInGameDebugPanel : TSuper
	{
		private static TInGameDebugPanel m_This;

		/// <summary>
		/// Sections in registration order. This order sets both the toggle rows and the drawing
		/// order.
		/// </summary>
		private TList<TInGameDebug> m_List;
		private bool m_IsEnabled;
		private bool m_IsShow;
		/// <summary>
		/// Text typed in the filter box, with empty meaning no filter. Perfs passes it to TPerf,
		/// and Memory keeps only the heap types whose name contains it.
		/// </summary>
		public string FilterString;

		/// <summary>
		/// Keyed by the text delegate and holding the last refresh time, the cached text and the
		/// rect measured for it. Delegates compare equal when they share target and method, so a
		/// text lambda rebuilt on each pass still finds its entry.
		/// </summary>
		TDictionary<Func<string>, TTriplet<DateTime, string, Rect>> m_DicoLastRefresh;
		/// <summary>
		/// Scroll offset per text delegate, kept across frames so a section does not jump back to
		/// the top.
		/// </summary>
		private TDictionary<Func<string>, Vector2> m_DicoScrollPosition;

		/// <summary>
		/// Editor bound to the TDebugConfig singleton. The Config section draws it directly and
		/// returns its height.
		/// </summary>
		private TObjectEditor m_ObjectEditorDebugConfig;

		/// <summary>
		/// Makes Init_IFN act only once.
		/// </summary>
		private bool m_InitDone;

		private TInGameDebugPanel()
		{
			this.m_ObjectEditorDebugConfig = new TObjectEditor(TDebugConfig.GetSingleton());
			this.FilterString = string.Empty;

			m_List = new TList<TInGameDebug>();
			m_DicoLastRefresh = new TDictionary<Func<string>, TTriplet<DateTime, string, Rect>>();
			m_DicoScrollPosition = new TDictionary<Func<string>, Vector2>();

			// Config section
			TInGameDebug debug = new TInGameDebug(
				"Config",
				false,
				(float top) => { return m_ObjectEditorDebugConfig.OnGUI(top); },
				null);
			// Config registers first, so its toggle is the top row.
			m_List.Add(debug);

			// Log section
			debug = new TInGameDebug(
				"Log",
				false,
				(float top) => { return this.OnGUIDisplayText(() => { return TLoggerUnity.GetLastLogLines(); }, top, 0.1); },
				null);
			// Log text is rebuilt at most every 0.1 s. The other text sections use 0.2 s or 1 s.
			m_List.Add(debug);

			// Loading section
			debug = new TInGameDebug(
				"Loading",
				false,
				(float top) =>
				{
					return this.OnGUIDisplayText(
						() =>
						{
							StringBuilder sb = new StringBuilder();
							// Each progress triplet prints as "First: Second/Third", for example
							// "name: 3/10".
							TList<TTriplet<string, int, int>> progress = TLoaderSingleton.GetSingleton().RessourceLoader.Progress();
							sb.AppendLine("IsLoading=" + TLoaderSingleton.GetSingleton().RessourceLoader.IsDuringLoading(true, true));
							foreach (TTriplet<string, int, int> elt in progress)
							{
								sb.AppendLine(elt.First + ": " + elt.Second + "/" + elt.Third);
							}
							return sb.ToString();
						},
						top,
						0.2);
				},
				null);
			m_List.Add(debug);

			// Cache details
			debug = new TInGameDebug(
				"Cache",
				false,
				(float top) =>
				{
					return this.OnGUIDisplayText(
						() =>
						{
							StringBuilder sb = new StringBuilder();
							sb.AppendLine(TLoaderSingleton.GetSingleton().RessourceLoader.PrepareDebugText());
							return sb.ToString();
						},
						top,
						0.2);
				},
				null);
			m_List.Add(debug);

            // System Details
            debug = new TInGameDebug(
                "System",
                false,
                (float top) =>
                {
                    return this.OnGUIDisplayText(
                        () =>
                        {
							StringBuilder sb = new StringBuilder();
							sb.AppendLine("ID: " + SystemInfo.deviceUniqueIdentifier);
							sb.AppendLine("Graph Mem: " + SystemInfo.graphicsMemorySize);
							sb.AppendLine("Sys Mem: " + SystemInfo.systemMemorySize);
							sb.AppendLine("Model: " + SystemInfo.deviceModel);
							sb.AppendLine("Name: " + SystemInfo.deviceName);
							sb.AppendLine("Type: " + SystemInfo.deviceType);
							sb.AppendLine("OS: " + SystemInfo.operatingSystem);
							sb.AppendLine("Langage: " + Application.systemLanguage.ToString());
							sb.AppendLine("Resolutions:");
							Resolution[] resolutions = Screen.resolutions;
							// Each resolution prints with its index, width*height and refresh
							// rate.
							for (int i = 0; i < resolutions.Length; i++)
							{
								Resolution elt = resolutions[i];
								sb.AppendLine("Resolution " + i + ": " + elt.width + "*" +elt.height + " " + elt.refreshRate);
							}
							return sb.ToString();
                        },
                        top,
                        0.2);
                },
                null);
            m_List.Add(debug);

            // World Details
            debug = new TInGameDebug(
                "World",
                false,
                (float top) =>
                {
                    return this.OnGUIDisplayText(
                        () =>
                        {
                            StringBuilder sb = new StringBuilder();
							sb.AppendLine(Player.TScene.CurrentScene.GetDebug());
                            return sb.ToString();
                        },
                        top,
                        0.2);
                },
                null);
            m_List.Add(debug);

			// Perf section
			debug = new TInGameDebug(
				"Perfs",
				false,
				(float top) => { return this.OnGUIDisplayText(() => { return TPerf.GetResultAbsoluteAsString(true, this.FilterString); }, top, 1); },
				null);
			m_List.Add(debug);

            // Alloc section (delta per frame)
            debug = new TInGameDebug(
                "Allocs",
                false,
                (float top) =>
                {
                    return this.OnGUIDisplayText(
                        () =>
                        {
							// Run GC in debug only, to unlock minor GC since last frame
							GC.Collect();

							// Per-type deltas (under their displayable type name) and per-string
							// deltas merge into one counter. Both delta dictionaries are cleared
							// under the DicoHeap lock, so each refresh shows only what was
							// allocated since the previous one.
							TDicoHitCounter<string> diffDico = new TDicoHitCounter<string>(false, false);
							// First pass to retrieve all allocs since lats
							lock (TSuper.DicoHeap)
							{
								foreach (Type type in TSuper.DicoHeapDelta.Keys)
								{
									diffDico.Hit(TSuper.GetDisplayableTypeName(type), TSuper.DicoHeapDelta[type]);
								}
								foreach (string key in TSuper.DicoHeapDeltaStr.Keys)
								{
									diffDico.Hit(key, TSuper.DicoHeapDeltaStr[key]);
								}
								TSuper.DicoHeapDelta.Clear();
								TSuper.DicoHeapDeltaStr.Clear();
							}

							StringBuilder sb = new StringBuilder();

							// Second pass to output in string builder
							// Add non-null Delta precise with stacks
							double idealTotalCellCountAbove = 100;
							lock (TSuper.DicoDeltaPreciseWithStack)
							{
								// When stack-precise deltas exist, they are printed first and
								// cleared, and the per-type list's argument drops from 100 to 80.
								if (TSuper.DicoDeltaPreciseWithStack.Count > 0)
								{
									foreach (KeyValuePair<string, double> elt in TSuper.DicoDeltaPreciseWithStack.OutputAsList(80))
									{
										sb.AppendLine(elt.Value + ": " + elt.Key);
									}
									TSuper.DicoDeltaPreciseWithStack.Clear();
									idealTotalCellCountAbove = 80;
								}
							}
							foreach (KeyValuePair<string, double> elt in diffDico.OutputAsList(idealTotalCellCountAbove))
							{
								sb.AppendLine(elt.Value + ": " + elt.Key);
							}

							// Total memory
							StringBuilder sb2 = new StringBuilder();
							// GetTotalMemory(true) is divided by 1,000,000 with integer division,
							// so 52,400,000 bytes shows as 52 Mo.
							sb2.AppendLine("GC: " + (GC.GetTotalMemory(true) / (1000000)) + " Mo");
							sb2.AppendLine("TString: " + TString.TotalSize);
							sb2.AppendLine("CURRENT ALLOCATIONS:");
							sb2.AppendLine(sb.ToString());
							sb2.AppendLine();
							return sb2.ToString();
						},
						top,
						1);
                },
                null);
            m_List.Add(debug);

            // Alloc section (Total)
            debug = new TInGameDebug(
                "Memory",
                false,
                (float top) =>
                {
                    return this.OnGUIDisplayText(
                        () =>
                        {
							// Run GC in debug only, to unlock minor GC since last frame
							GC.Collect();

                            // Heap counter
                            TDicoHitCounter<string> heapCounter = new TDicoHitCounter<string>(false, false);
                            lock (TSuper.DicoHeap)
                            {
                                foreach (Type type in TSuper.DicoHeap.Keys)
                                {
                                    // An empty filter keeps every type. Otherwise a type counts
                                    // only if its short Name contains the filter, with
                                    // case-sensitive matching.
                                    if (this.FilterString == string.Empty || type.Name.Contains(this.FilterString))
                                    {
                                        heapCounter.Hit(TSuper.GetDisplayableTypeName(type), TSuper.DicoHeap[type]);
                                    }
                                }
                            }
                            StringBuilder sb = new StringBuilder();
							sb.AppendLine("HEAP: " + heapCounter.HitCount + " measured cells");
							sb.AppendLine(heapCounter.OutputAsString(99));
							sb.AppendLine();
                            lock (TSuper.DicoBigAlloc)
                            {
								sb.AppendLine("ALL BIG ALLOCATIONS:");
								sb.AppendLine(TSuper.DicoBigAlloc.OutputAsString(99));
								sb.AppendLine();
                            }
                            lock (TSuper.DicoAllocate)
                            {
								sb.AppendLine("ALL ALLOCATIONS:");
								sb.AppendLine("All figures are approximatives and should be multiplied by " + TSuper.GranularityAllocateStatistics);
								sb.AppendLine(TSuper.DicoAllocate.OutputAsString(99));
								sb.AppendLine();
							}
                            return sb.ToString();
                        },
                        top,
                        1);
                },
                null);
            m_List.Add(debug);
        }

		/// <summary>
		/// The private constructor means this is the only way to get the panel. It builds the panel
		/// on the first call.
		/// </summary>
		public static TInGameDebugPanel GetSingleton()
		{
			if (m_This == null)
			{
				m_This = new TInGameDebugPanel();
			}
			return m_This;
		}

		public bool IsEnabled
		{
			get
			{
				return m_IsEnabled;
			}
			set
			{
				m_IsEnabled = value;
			}
		}

		public bool IsShow
		{
			get
			{
				return m_IsShow;
			}
		}

		/// <summary>
		/// Only the first call has an effect: it sets the initial shown state and forces IsEnabled
		/// to false. Enabling therefore has to go through the property after this call.
		/// </summary>
		public void Init_IFN(bool showAtStartUp)
		{
			if (!m_InitDone)
			{
				m_InitDone = true;
                m_IsShow = showAtStartUp;

                m_IsEnabled = false;
			}
		}

		public void OnGUI()
		{
			if (m_IsEnabled)
			{
                if (Player.TScene.CurrentScene != null)
                {
	                // The FPS label shows only while enabled and when a current scene exists.
	                THelperGUI.Label(THelperRect.CreateRect(0.90f, 0.25f, 0.1f, 0.05f), "FPS:" + Player.TScene.CurrentScene.FrameRate, "WhiteText");
                }
			}

			if (m_IsShow)
			{
				if (m_IsEnabled)
				{
					// While the panel is shown but not enabled, there is no Close button, so it
					// stays shown.
					if (THelperGUI.Button(THelperRect.CreateRect(0.90f, 0.20f, 0.1f, 0.05f), "Close"))
					{
						m_IsShow = false;
					}
				}

				// Debug Choice panel, on left of screen with a width of 20%
				THelperGUI.ColoredArea(THelperRect.CreateRect(0.0f, 0.04f, 0.2f, 0.04f * this.m_List.Count), TColor.White);

				// Toggle row i sits at y = 0.04*(1+i). With 9 sections, the toggles run from 0.04
				// to 0.36 and the filter box sits at 0.40 with height 0.06.
				int compteurY = 0;
				for (int i = 0; i < (m_List as System.Collections.Generic.List<TInGameDebug>).Count; i++)
				{
					TInGameDebug debug = (m_List as System.Collections.Generic.List<TInGameDebug>)[i];
					debug.IsVisible = THelperGUI.Toggle(THelperRect.CreateRect(0.0f, 0.04f * (1 + compteurY), 0.2f, 0.04f), debug.IsVisible, debug.Title);
					++compteurY;
				}

				// Add filter area
				this.FilterString = GUI.TextArea(THelperRect.CreateRect(0.0f, 0.04f * (1 + compteurY), 0.2f, 0.06f), this.FilterString);

				// Skips two rows past the filter box. With 9 sections, compteurY goes from 9 to
				// 11, so sections start at 0.04*12 = 0.48 of screen height.
				compteurY += 2;
				float posY = 0.04f * (1 + compteurY);
				for (int i = 0; i < (m_List as System.Collections.Generic.List<TInGameDebug>).Count; i++)
				{
					TInGameDebug debug = (m_List as System.Collections.Generic.List<TInGameDebug>)[i];
					if (debug.IsVisible)
					{
						float usagePosY = debug.OnGUI(posY);
						// Each visible section returns its used height, and that height plus a
						// 0.01 gap gives the next section's top.
						posY += usagePosY + 0.01f;
					}
				}
			}
			else
			{
				// When hidden, the Debug button that reopens the panel appears only while enabled.
				if (m_IsEnabled)
				{
					if (THelperGUI.Button(THelperRect.CreateRect(0.90f, 0.20f, 0.1f, 0.05f), "Debug"))
					{
						m_IsShow = true;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the text when there is no cache entry or the entry is older than refreshPeriod
		/// seconds. With a 0.2 period after a refresh at t=1.0, a call at t=1.1 reuses the cached
		/// text and a call at t=1.25 rebuilds it.
		/// </summary>
		private float OnGUIDisplayText(Func<string> funcGetText, float topProportion, double refreshPeriod)
		{
			TTriplet<DateTime, string, Rect> last;
			if (!this.m_DicoLastRefresh.TryGetValue(funcGetText, out last) || last.First.AddSeconds(refreshPeriod) < DateTime.UtcNow)
			{
				// A separator line is appended, and the measured rect gets 30 extra pixels of
				// height.
				string text = funcGetText() + Environment.NewLine + "***************";
				GUIContent content = new GUIContent(text);
				Rect ttiltReserved = THelperRect.CalcGUISize(content);
				ttiltReserved.height += 30;
				last = new TTriplet<DateTime, string, Rect>(DateTime.UtcNow, text, ttiltReserved);
				this.m_DicoLastRefresh[funcGetText] = last;
			}

			if (!this.m_DicoScrollPosition.ContainsKey(funcGetText))
			{
				this.m_DicoScrollPosition[funcGetText] = Vector2.zero;
			}
			// Draws only when the cached rect has positive width and height. Otherwise nothing is
			// drawn, but its height is still returned.
			if (last.Third.width > 0)
			{
				if (last.Third.height > 0)
				{
					// The scroll view covers the right 70% of the screen from its top, whatever
					// topProportion is. Its content area is the cached measured rect.
					this.m_DicoScrollPosition[funcGetText] = GUI.BeginScrollView(THelperRect.CreateRect(0.3f, 0f, 0.7f, 1f), this.m_DicoScrollPosition[funcGetText], last.Third);
					if (Input.touchCount > 0)
					{
						// On touch screens, a moving first touch adds its vertical delta to the
						// offset BeginScrollView returned.
						if (Input.GetTouch(0).phase == TouchPhase.Moved)
						{
							this.m_DicoScrollPosition[funcGetText] = new Vector2(this.m_DicoScrollPosition[funcGetText].x, this.m_DicoScrollPosition[funcGetText].y + Input.GetTouch(0).deltaPosition.y);
						}
					}
					THelperGUI.TextArea(last.Third, last.Second, "LeftAlignedText");
					GUI.EndScrollView();
				}
			}
			// Converts the content height to a proportion of screen height for OnGUI's stacking.
			return THelperRect.ToHeightProportion(last.Third.height);
		}

		#region Properties

		/// <summary>
		/// In proportion of screen width
		/// </summary>
		public float ProportionWidth
		{
			get
			{
				return 0.1f;
			}
		}

		#endregion
	}
}
