/*
 * Color transforms that write a new bitmap from a source bitmap, each with a content key
 * describing its output. Gray averages RGB per pixel. Halo finds, for each transparent pixel near
 * the opaque shape (or near its horizontal edges when OnlyBorder is set), its four-neighbour step
 * distance to that shape, then paints a color that fades with distance. Working buffers are pooled
 * in static lists, and a shared queue is locked during use.
 */
using System;
using Common.Base;
using Common.Generic;
using Common.Geom;
using Common.Lib;
using Common.ODX;
using Client.Bitmap;

namespace Client.Particle {
	public abstract class TColorTransform : TAbstractColorTransform {
		public abstract TString UniqueContentKey();
		protected abstract void DoTransform(TBitmapCommon bitmapCommon, TBitmapCommon bitmapCommonSource, TColor peopleColor);
		public TColorTransform() {
		}
		/// <summary>
		/// Public entry point; subclasses do the work in DoTransform.
		/// </summary>
		public void Transform(TBitmapCommon bitmapCommon, TBitmapCommon bitmapCommonSource, TColor peopleColor) {
			DoTransform(bitmapCommon, bitmapCommonSource, peopleColor);
		}
	}

	[ODXDoc(Name="Gray", Tip="Remove color to keep only gray levels.")]
	public class TColorTransformGray : TColorTransform {
		private static TString m_Key;
		/// <summary>
		/// Static key, so every Gray instance gives the same key; it has no settings.
		/// </summary>
		public override TString UniqueContentKey() {
			if (m_Key == null) {
				m_Key = "Gray";
			}
			return m_Key;
		}
		protected override void DoTransform(TBitmapCommon bitmapCommon, TBitmapCommon bitmapCommonSource, TColor peopleColor) {
			// Iterates the destination's size and reads the source at the same coordinates, so the
			// source must be at least as large. Alpha is kept and the average is integer: (10, 20,
			// 31) gives 20.
			for (int i = 0; i < bitmapCommon.Width; i++) {
				for (int j = 0; j < bitmapCommon.Height; j++) {
					TColor color = bitmapCommonSource.GetPixel(i, j);
					int grey = (color.R + color.G + color.B) / 3;
					color.R = (byte)grey;
					color.G = (byte)grey;
					color.B = (byte)grey;
					bitmapCommon.SetPixel(i, j, color);
				}
			}
		}
	}

	[ODXDoc(Name="Halo Color", Tip="Draws a colored halo close to image.")]
	public class TColorTransformHalo : TColorTransform {
		[ODXConstraintIsColor(Tip="Halo Color.")]
		[ODXAttribute] public TColor HaloColor;
		[ODXConstraintIsIntBorne(Tip="Halo size in percent image proportion: 20 => 20% of size of image.", Min=1, Max=50)]
		[ODXAttribute] public int HaloSizeInPercentImageProportion;
		[ODXConstraintIsBoolean(Tip="Only border is kept.")]
		[ODXAttribute] public bool OnlyBorder;

		/// <summary>
		/// Built on the first UniqueContentKey call from the three settings and never rebuilt, so
		/// settings changed after that call are not reflected in the key.
		/// </summary>
		private TString m_Key;

		/// <summary>
		/// Pools of distance and queued-flag buffers shared by all instances. A buffer is removed
		/// from its pool under lock while in use, so two transforms never write to the same one,
		/// and a longer array is reused as is.
		/// </summary>
		static TList<byte[]> m_Cache = new TList<byte[]>();
		static TList<bool[]> m_Cache2 = new TList<bool[]>();
		/// <summary>
		/// One work queue for all instances; the lock around its use makes halo distance passes run
		/// one at a time.
		/// </summary>
		static TQueue<TPairStruct<int, int>> m_Queue = new TQueue<TPairStruct<int, int>>();

		public TColorTransformHalo() {
		}

		public TColorTransformHalo(TColor haloColor, int haloSizeInPercentImageProportion, bool onlyBorder) {
			HaloColor = haloColor;
			HaloSizeInPercentImageProportion = haloSizeInPercentImageProportion;
			OnlyBorder = onlyBorder;
		}

		public override TString UniqueContentKey() {
			if (m_Key == null) {
				m_Key = "Halo" + "_" + HaloColor.ToString() + "_" + HaloSizeInPercentImageProportion.ToString() + "_" + OnlyBorder.ToString();
			}
			return m_Key;
		}

		internal TColorTransformHalo_Context InitContext (int width, int height, Func<int, int, byte> funcGetPixelAlpha, TColor peopleColor) {
			// Halo reach in pixels, based on the larger side: a 200 by 100 image at 20 percent
			// gives 40.
			int maxDistance = (int)(Math.Max(width, height) * 0.01 * HaloSizeInPercentImageProportion);
			int totalPixel = height * width;
			byte[] array = null;
			lock(m_Cache) {
				foreach (byte[] o in m_Cache) {
					if (o.Length >= totalPixel) {
						array = o;
						m_Cache.Remove(o);
						break;
					}
				}
			}
			if (array == null) {
				array = TSuper.AllocByteArray(height * width);
			}

			bool[] closedState = null;
			{
				lock(m_Cache2) {
					foreach (bool[] o in m_Cache2) {
						if (o.Length >= totalPixel) {
							closedState = o;
							m_Cache2.Remove(o);
							break;
						}
					}
				}
				if (closedState == null) {
					closedState = new bool[height * width];
				}

				// 255 marks a pixel not yet reached. Only the first width*height entries are
				// reset, because a pooled array may be longer.
				for (int i = 0; i < totalPixel; i++) {
					array[i] = 255;
					closedState[i] = false;
				}

				int firstChange_Width = width;
				int firstChange_Height = height;
				int lastChange_Width = 0;
				int lastChange_Height = 0;
				// Seeds are set to 0. OnlyBorder marks pixels where alpha crosses 100 between
				// horizontal neighbours, with each row starting from 0, so row alphas
				// 0,0,200,200,0 mark x=2 and x=4. Otherwise every pixel with alpha above 100 is a
				// seed.
				if (OnlyBorder) {
					for (int y = 0; y < height; y++) {
						byte oldColor = 0;
						for (int x = 0; x < width; x++) {
							byte newColor = funcGetPixelAlpha(x, y);
							if ((oldColor < 100 && newColor >= 100) || (oldColor >= 100 && newColor < 100)) {
								array[y * width + x] = 0;
								if (x < firstChange_Width) {
									firstChange_Width = x;
								}
								if (y < firstChange_Height) {
									firstChange_Height = y;
								}
								if (x > lastChange_Width) {
									lastChange_Width = x;
								}
								if (y > lastChange_Height) {
									lastChange_Height = y;
								}
							}
							oldColor = newColor;
						}
					}
				} else {
					for (int y = 0; y < height; y++) {
						for (int x = 0; x < width; x++) {
							if (funcGetPixelAlpha(x, y) > 100) {
								array[y * width + x] = 0;
								if (x < firstChange_Width) {
									firstChange_Width = x;
								}
								if (y < firstChange_Height) {
									firstChange_Height = y;
								}
								if (x > lastChange_Width) {
									lastChange_Width = x;
								}
								if (y > lastChange_Height) {
									lastChange_Height = y;
								}
							}
						}
					}
				}
				// Widens the box around the seeds by one pixel, clamped to the image, so the ring
				// of pixels touching the seeds is scanned.
				firstChange_Width--;
				if (firstChange_Width < 0) {
					firstChange_Width = 0;
				}
				firstChange_Height--;
				if (firstChange_Height < 0) {
					firstChange_Height = 0;
				}
				lastChange_Width++;
				if (lastChange_Width > width - 1) {
					lastChange_Width = width - 1;
				}
				lastChange_Height++;
				if (lastChange_Height > height - 1) {
					lastChange_Height = height - 1;
				}
				// Queues each unreached pixel that touches a seed and marks it in closedState, so
				// a pixel is queued once.
				lock(m_Queue) {
					m_Queue.Clear();
					for (int y2 = firstChange_Height; y2 <= lastChange_Height; y2++) {
						for (int x2 = firstChange_Width; x2 <= lastChange_Width; x2++) {
							int position = y2 * width + x2;
							if (array[position] == 255) {
								if (x2 > 0 && array[position - 1] == 0) {
									m_Queue.Enqueue(new TPairStruct<int, int>(x2, y2));
									closedState[position] = true;
								} else if (x2 < width - 1 && array[position + 1] == 0) {
									m_Queue.Enqueue(new TPairStruct<int, int>(x2, y2));
									closedState[position] = true;
								} else if (y2 > 0 && array[(y2 - 1) * width + x2] == 0) {
									m_Queue.Enqueue(new TPairStruct<int, int>(x2, y2));
									closedState[position] = true;
								} else if (y2 < height - 1 && array[(y2 + 1) * width + x2] == 0) {
									m_Queue.Enqueue(new TPairStruct<int, int>(x2, y2));
									closedState[position] = true;
								}
							}
						}
					}
					// Each dequeued pixel takes one more than its smallest neighbour, if that
					// neighbour is below maxDistance and the new value is lower. Neighbours that
					// could improve are then queued. The result is the step distance to the
					// nearest seed; pixels farther than maxDistance stay at 255.
					while (m_Queue.Count > 0) {
						byte min = 255;
						TPairStruct<int, int> xy = m_Queue.Dequeue();
						int x3 = xy.First;
						int y3 = xy.Second;
						int position2 = y3 * width + x3;
						// Cleared on dequeue, so the pixel can be queued again if a shorter path
						// reaches it later.
						closedState[position2] = false;
						if (x3 > 0 && array[position2 - 1] < min) {
							min = array[position2 - 1];
						}
						if (x3 < width - 1 && array[position2 + 1] < min) {
							min = array[position2 + 1];
						}
						if (y3 > 0 && array[(y3 - 1) * width + x3] < min) {
							min = array[(y3 - 1) * width + x3];
						}
						if (y3 < height - 1 && array[(y3 + 1) * width + x3] < min) {
							min = array[(y3 + 1) * width + x3];
						}
						if (min < maxDistance) {
							if (min + 1 < array[position2]) {
								array[position2] = (byte)(min + 1);
								// A neighbour is queued only if it is more than one step above the
								// value just written, that is, only if this pixel can lower it.
								int newMin = min + 2;
								if (x3 > 0 && array[position2 - 1] > newMin && !closedState[position2 - 1]) {
									m_Queue.Enqueue(new TPairStruct<int, int>(x3 - 1, y3));
									closedState[position2 - 1] = true;
								}
								if (x3 < width - 1 && array[position2 + 1] > newMin && !closedState[position2 + 1]) {
									m_Queue.Enqueue(new TPairStruct<int, int>(x3 + 1, y3));
									closedState[position2 + 1] = true;
								}
								if (y3 > 0 && array[(y3 - 1) * width + x3] > newMin && !closedState[(y3 - 1) * width + x3]) {
									m_Queue.Enqueue(new TPairStruct<int, int>(x3, y3 - 1));
									closedState[(y3 - 1) * width + x3] = true;
								}
								if (y3 < height - 1 && array[(y3 + 1) * width + x3] > newMin && !closedState[(y3 + 1) * width + x3]) {
									m_Queue.Enqueue(new TPairStruct<int, int>(x3, y3 + 1));
									closedState[(y3 + 1) * width + x3] = true;
								}
							}
						}
					}
					m_Queue.Clear();
				}
			}

			// closedState goes back to its pool here; the distance array is returned by
			// DoTransform after it has been read.
			lock(m_Cache2) {
				m_Cache2.Add(closedState);
			}

			return new TColorTransformHalo_Context { Array = array, Width = width, Height = height, HaloSizeInPixel = maxDistance };
		}

		protected override void DoTransform(TBitmapCommon bitmapCommon, TBitmapCommon bitmapCommonSource, TColor peopleColor) {
			TColorTransformHalo_Context ctx = InitContext(bitmapCommonSource.Width, bitmapCommonSource.Height, bitmapCommonSource.GetPixelAlpha, peopleColor);
			TColor[] colors = new TColor[ctx.HaloSizeInPixel];
			// The color for distance i fades linearly on all four channels: with 40 pixels,
			// distance 1 gets full HaloColor and distance 21 gets half.
			for (int i = 1; i <= ctx.HaloSizeInPixel; i++) {
				double propDone = 1 - (i - 1.0) / ctx.HaloSizeInPixel;
				TColor color = TColor.FromArgb(
							(byte)(HaloColor.A * propDone),
							(byte)(HaloColor.R * propDone),
							(byte)(HaloColor.G * propDone),
							(byte)(HaloColor.B * propDone));
				colors[i - 1] = color;
			}
			// Pixels that are neither halo nor copied stay transparent; with OnlyBorder the shape
			// itself is not copied, so only the halo remains.
			bitmapCommon.Clear(TColor.Transparent);
			for (int x = 0; x < bitmapCommon.Width; x++) {
				for (int y = 0; y < bitmapCommon.Height; y++) {
					int distance = ctx.Array[y * ctx.Width + x];
					// 0 is a seed and 255 is unreached, so only distances 1 to HaloSizeInPixel
					// index the colors.
					if (distance > 0 && distance < 255 && distance <= ctx.HaloSizeInPixel) {
						bitmapCommon.SetPixel(x, y, colors[distance - 1]);
					} else if (!OnlyBorder && bitmapCommonSource.GetPixelAlpha(x, y) != 0) {
						bitmapCommon.SetPixel(x, y, bitmapCommonSource.GetPixel(x, y));
					}
				}
			}
			lock(m_Cache) {
				m_Cache.Add(ctx.Array);
			}
		}
	}

	class TColorTransformHalo_Context : TSuper {
		internal byte[] Array;
		internal int Width;
		internal int Height;
		internal int HaloSizeInPixel;
	}
}
