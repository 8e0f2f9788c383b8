/*
 * Draws an in-game debug panel of checkboxes for the wrapped object's boolean fields, using the
 * ODX type data looked up for its runtime type. OnGUI walks the field list twice: first to count
 * the fields that are editable, not deprecated and carry the boolean constraint, so it can size a
 * white background, then to draw one toggle per such field and write each result straight back
 * through reflection. The returned height lets a caller stack more panels below.
 */
using System;
using UnityEngine;
using Common.Generic;
using Loader;
using Client;

namespace InGameDebug
{
    public class TObjectEditor : TSuper
    {
        public readonly TSuper Object;

        public TObjectEditor(TSuper obj)
        {
            this.Object = obj;
        }

        public float OnGUI(float topProportion)
        {
            // draw the editable fields as toggles
            Common.ODX.TODXTypeData data = Common.ODX.TODX.GetSingleton().GetTypeData(Object.GetType());

            // Example: three qualifying fields at topProportion 0.1 give a background 0.12 tall,
            // toggles at 0.1, 0.14 and 0.18, and a return value of 0.12.
            int drawCount = 0;
            foreach(System.Reflection.FieldInfo fieldInfo in data.FieldInfoArray)
            {
                var constraint = data.GetConstraint(fieldInfo.Name);
                if (!constraint.IsNotEditable && !constraint.IsDeprecated && constraint is Common.ODX.ODXConstraintBooleanAttribute)
                {
                    drawCount++;
                }
            }

            InGameGUI.THelperGUI.ColoredArea(
                InGameGUI.THelperRect.CreateRect(
                    0.0f, 
                    topProportion,
                    0.3f,
                    0.04f * drawCount),
                Common.Geom.TColor.White
                );

            foreach(System.Reflection.FieldInfo fieldInfo in data.FieldInfoArray)
            {
                var constraint = data.GetConstraint(fieldInfo.Name);
                if (!constraint.IsNotEditable && !constraint.IsDeprecated && constraint is Common.ODX.ODXConstraintBooleanAttribute)
                {
                    // The unboxing cast needs the field to be declared bool; the boolean
                    // constraint is the only check on that before the cast.
                    bool fieldValue = (bool)fieldInfo.GetValue(Object);

                    bool newFieldValue = InGameGUI.THelperGUI.Toggle(
                        InGameGUI.THelperRect.CreateRect(0.0f, topProportion, 0.3f, 0.04f),
                        fieldValue,
                        fieldInfo.Name
                        );

                    fieldInfo.SetValue(Object, newFieldValue);
                    topProportion += 0.04f;
                }
            }

            return 0.04f * drawCount;
        }

    }
}
