using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// Property-grid converter for WeldInputData that hides or locks the fields which do not apply
    /// to the current weld.
    /// </summary>
    public class WeldInputConverter:ExpandableObjectConverter
    {

        /// <summary>
        /// Overridden: Gets a collection of properties for the type of array specified by the value parameter, using the specified context and attributes.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that indicates the context in which the propertyDescriptors must be collected.</param>
        /// <param name="value">An Object that specifies the type of array for which to get properties.</param>
        /// <param name="attributes">An array of type Attribute that is used as a filter.</param>
        /// <returns>A PropertyDescriptorCollection with the properties that are exposed for the object type represented by value.</returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var basProperties = base.GetProperties(context, value, attributes);
            if (value is WeldInputData)
            {
                var data = value as WeldInputData;

                // Descriptors put in this list are left out when the remaining base properties are
                // copied at the end.
                var list = new List<PropertyDescriptor>();

                // Hide Around and Sides if welds are being re-edited.
                var newProperties = new PropertyDescriptorCollection(null);
                if (data.SelectedWeld != null)
                {
                    // Around and Sides stay visible but become read-only copies. The originals go
                    // in the list so they are not added a second time.
                    var aroundProperty = basProperties.Find("Around", false);
                    var sidesProperty = basProperties.Find("Sides", false);

                    list.Add(aroundProperty);
                    list.Add(sidesProperty);

                    newProperties.Add(TypeDescriptor.CreateProperty(aroundProperty.ComponentType, aroundProperty, new ReadOnlyAttribute(true)));
                    newProperties.Add(TypeDescriptor.CreateProperty(sidesProperty.ComponentType, sidesProperty, new ReadOnlyAttribute(true)));
                }

                // For a single side, hide whichever side is null. If both are null, only Above is
                // hidden.
                if (data.Sides == WeldInputData.SidesEnum.Single)
                {
                    if (data.Above == null)
                    {
                        list.Add(basProperties.Find("Above", false));
                    }
                    else if (data.Below == null)
                    {
                        list.Add(basProperties.Find("Below", false));
                    }
                }


                // Fillet and square groove hide RootFace, and the listed types hide both root
                // fields. Any other type, mixed types or no side shows both.
                var weldType = data.GetCommonType();
                if (weldType.HasValue)
                {
                    switch (weldType.Value)
                    {
                        case Weld.WeldTypeEnum.Fillet:
                        case Weld.WeldTypeEnum.SquareGroove:
                            list.Add(basProperties.Find("RootFace",false));
                            break;

                        /*	12.1.3.8	Backing weld (dimension “e”), 1 mm
                            12.1.3.9	Flange edge weld (dimension “b”), 0.5 mm.
                            12.1.3.10	Flange corner weld (dimension “b”), 0.5 mm.
                            12.1.3.11	Weld bead, broadened groove face, dimension “b”, 1 mm.
                            12.1.3.12	Surfacing weld with powder (dimension “b”), 1 mm.
                            12.1.3.13	Stitch weld, overlapping (dimension “b”), 0.5 mm.
                            12.1.3.20	Weld bead melting through fit member (dimension “b”, 0.5 mm).
                            12.1.3.21	Edge preparation melted to nil (dimension “b”, 0.5 mm).*/
                        case Weld.WeldTypeEnum.FlangeEdge:
                        case Weld.WeldTypeEnum.Backing:
                        case Weld.WeldTypeEnum.Plug:
                        case Weld.WeldTypeEnum.Spot:
                        case Weld.WeldTypeEnum.Seam:
                        case Weld.WeldTypeEnum.Slot:
                        case Weld.WeldTypeEnum.FlangeCorner:
                        case Weld.WeldTypeEnum.MeltThrough:
                        case Weld.WeldTypeEnum.Edge:
                        case Weld.WeldTypeEnum.Surfacing:
                        case Weld.WeldTypeEnum.Fold:
                        case Weld.WeldTypeEnum.Inclined:
                            list.Add(basProperties.Find("RootOpening", false));
                            list.Add(basProperties.Find("RootFace", false));
                            break;

                    }
                }



                // Copying in base order keeps the grid order. The read-only Around and Sides, when
                // present, come first.
                foreach (PropertyDescriptor p in basProperties)
                {
                    if (!list.Contains(p))
                    {
                        newProperties.Add(p);
                    }
                }

                return newProperties;
            }


            // Any other value gets the base properties unchanged.
            return basProperties;
        }
    }
}
