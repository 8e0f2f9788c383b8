/*
 * Describes interface layouts as a tree of builder objects: grids of elements, images and
 * untranslated text. Their [ODX]-marked fields carry constraint attributes with tips. Each builder
 * names its concrete counterpart as a class-name string. CreateConcreteInterfaceBuilder resolves
 * that name through the ODX singleton's type data and creates an instance. Grid helpers join two
 * builders into a horizontal or vertical grid, merging a side that is already a grid of the same
 * direction.
 */
using Common.Generic;
using Common.ODX;

namespace Common.Interface
{
    public abstract class TInterfaceBuilder : TSuper
    {
        [ODX]
        [ODXConstraintIsIntPositiveOrZero(Tip="If > 0, takes more than one place in a grid")]
        public int AdditionalSlotSize;

        /// <summary>
        /// A class name looked up in ODX type data, not a type reference, so renaming the concrete
        /// class also requires changing this string.
        /// </summary>
        public abstract string ConcreteInterfaceBuilderClassName { get; }
        
        /// <summary>
        /// The created object is returned as T, so T must be compatible with the class named by
        /// ConcreteInterfaceBuilderClassName.
        /// </summary>
        public T CreateConcreteInterfaceBuilder<T>()
            where T : TSuper
        {
            TODXTypeData typeData = TODX.GetSingleton().GetTypeData(ConcreteInterfaceBuilderClassName);
            T castedResult = typeData.CreateObject<T>(true);
            return castedResult;
        }

        /// <summary>
        /// Of the builders in this file, only images with equal width and height and texts with
        /// IsSquared set answer true; all others keep this false.
        /// </summary>
        public virtual bool IsSquare()
        {
            return false;
        }
    }

    [ODXDoc(Name = "Empty" , Tip = "Empty.")]
    public class TInterfaceBuilderEmpty : TInterfaceBuilder
    {
        public override string ConcreteInterfaceBuilderClassName
        {
            get
            {
                return "TConcreteInterfaceBuilderEmpty";
            }
        }
    }

    [ODXDoc(Name = "Grid", Tip = "Grid.")]
    public class TInterfaceBuilderGrid : TInterfaceBuilder
    {
        [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "Element list")]
        [ODX]
        public TList<TInterfaceBuilder> ElementList;

        [ODXConstraintIsBoolean(Tip = "If TRUE, Grid is horizontal with Top on the left.")]
        [ODX]
        public bool IsHorizontal;
        
        [ODX]
        [ODXConstraintIsImageOrNull(Tip = "Image")]
        public int BackgroundImage;

        public override string ConcreteInterfaceBuilderClassName
        {
            get
            {
                return "TConcreteInterfaceBuilderGrid";
            }
        }


        /// <summary>
        /// Left and right become the first and second elements of a horizontal grid.
        /// </summary>
        public static TInterfaceBuilderGrid EncapsulateInAGridHorizontal(TInterfaceBuilder left, TInterfaceBuilder right)
        {
            TInterfaceBuilderGrid box = EncapsulateInAGrid(left, right, true);
            return box;
        }

        public static TInterfaceBuilderGrid EncapsulateInAGridVertical(TInterfaceBuilder top, TInterfaceBuilder bottom)
        {
            TInterfaceBuilderGrid box = EncapsulateInAGrid(top, bottom, false);
            return box;
        }

        /// <summary>
        /// Flattens one level: a side that is a grid with the same direction contributes its
        /// elements instead of itself. Joining grid H[A,B] with C horizontally gives H[A,B,C],
        /// while joining vertical grid V[A,B] with C horizontally gives H[V[A,B],C]. The new grid
        /// gets its own list but shares the element objects. Its BackgroundImage and
        /// AdditionalSlotSize stay at their defaults.
        /// </summary>
        public static TInterfaceBuilderGrid EncapsulateInAGrid(TInterfaceBuilder top, TInterfaceBuilder bottom, bool isHorizontal)
        {
            TInterfaceBuilderGrid box = new TInterfaceBuilderGrid();
            box.ElementList = new TList<TInterfaceBuilder>();
            box.IsHorizontal = isHorizontal;

            if (top is TInterfaceBuilderGrid && (top as TInterfaceBuilderGrid).IsHorizontal == isHorizontal)
            {
                box.ElementList.AddRange((top as TInterfaceBuilderGrid).ElementList);
            }
            else
            {
                box.ElementList.Add(top);
            }
            if (bottom is TInterfaceBuilderGrid && (bottom as TInterfaceBuilderGrid).IsHorizontal == isHorizontal)
            {
                box.ElementList.AddRange((bottom as TInterfaceBuilderGrid).ElementList);
            }
            else
            {
                box.ElementList.Add(bottom);
            }
            return box;
        }
    }

    [ODXDoc(Name = "Image" , Tip = "Displays an Image.")]
    public class TInterfaceBuilderImage : TInterfaceBuilder
    {
        [ODXConstraintIsImage(Tip = "Image")]
        [ODX]
        public int Image;

        [ODX]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Height in pixels.")]
        public int Height;

        [ODXConstraintIsIntStrictlyPositive(Tip = "Width in pixels.")]
        [ODX]
        public int Width;

        
        public override string ConcreteInterfaceBuilderClassName
        {
            get
            {
                return "TConcreteInterfaceBuilderImage";
            }
        }

        /// <summary>
        /// Square only when both pixel sizes match, e.g. 64x64.
        /// </summary>
        public override bool IsSquare()
        {
            return Width == Height;
        }

    }

    [ODXDoc(Name = "Not translated text", Tip = "Displays a not translated wrapped text.")]
    public class TInterfaceBuilderNotTranslatedText : TInterfaceBuilder
    {
        [ODX]
        [ODXConstraintIsStringNotNull(Tip = "Information to display.", IsMultiLine=true)]
        public string Text;
        
        [ODX]
        [ODXConstraintIsBoolean(Tip = "TRUE => text is displayed in Verdana/12")]
        public bool IsVerdana;
        
        [ODX]
        [ODXConstraintIsBoolean(Tip = "TRUE => text is squared")]
        public bool IsSquared;

        public TInterfaceBuilderNotTranslatedText()
        {
        }

        /// <summary>
        /// This constructor leaves IsSquared false.
        /// </summary>
        public TInterfaceBuilderNotTranslatedText(string text, bool isVerdana)
        {
            Text = text;
            IsVerdana = isVerdana;
        }

        public override string ConcreteInterfaceBuilderClassName
        {
            get
            {
                return "TConcreteInterfaceBuilderNotTranslatedText";
            }
        }

        /// <summary>
        /// Squareness is the stored flag, not measured from the text.
        /// </summary>
        public override bool IsSquare()
        {
            return IsSquared;
        }
    }

    [ODXDoc(Name = "Not Translated text and Image", Tip = "Displays a not translated wrapped text and an Image.")]
    public class TInterfaceBuilderNotTranslatedTextAndImage : TInterfaceBuilder
    {
        [ODXConstraintIsStringNotNull(Tip = "Information to display.", IsMultiLine = true)]
        [ODX]
        public string Text;

        [ODX]
        [ODXConstraintIsBoolean(Tip = "TRUE => text is displayed in Verdana/12")]
        public bool IsVerdana;

        [ODXConstraintIsImage(Tip = "Image")]
        [ODX]
        public int Image;

        /// <summary>
        /// This builder does not override IsSquare, so it reports false.
        /// </summary>
        public override string ConcreteInterfaceBuilderClassName
        {
            get
            {
                return "TConcreteInterfaceBuilderNotTranslatedTextAndImage";
            }
        }
    }
}
