using System;
using System.IO;
using System.Linq;
using StruMIS.BIMReview.Interop.IFC;
using Xunit;
using X3 = StruMIS.BIMReview.Interop.IFC.IFC2X3;
using X4 = StruMIS.BIMReview.Interop.IFC.IFC2X4;

namespace TALLENEX.Tests.Ifc
{
    public class IfcReaderTests
    {
        [Fact]
        public void Ifc2X3FileReadsIntoEntitiesWithTheirAttributesAndReferences()
        {
            var file = IfcFile.Read(new StringReader(IfcSamples.Frame2X3));
            Assert.Equal(IfcSchema.IFC2X3, file.Schema);

            var column = file.Entities.OfType<X3.IfcColumn>().Single();
            Assert.Equal(40, column.Number);
            Assert.Equal("0A6omz0010080000000001", column.GlobalId.Value);
            Assert.Equal("C1", column.Name.Value.Value);
            Assert.Equal("Stahlst\u00fctze 'HEA'", column.Description.Value.Value);
            Assert.False(column.ObjectType.HasValue);

            // placement chain up to the storey, which has no parent
            var storey = file.Entities.OfType<X3.IfcBuildingStorey>().Single();
            var placement = (X3.IfcLocalPlacement)column.ObjectPlacement;
            Assert.Same(storey.ObjectPlacement, placement.PlacementRelTo);
            Assert.Null(((X3.IfcLocalPlacement)storey.ObjectPlacement).PlacementRelTo);
            Assert.Equal(1000.0, ((X3.IfcAxis2Placement3D)placement.RelativePlacement).Location.Coordinates[0].Value);

            var solid = (X3.IfcExtrudedAreaSolid)column.Representation.Representations.Single().Items.Single();
            var profile = (X3.IfcIShapeProfileDef)solid.SweptArea;
            Assert.Equal(3000.0, solid.Depth.Value.Value);
            Assert.Equal(new[] { 0.0, 0.0, 1.0 }, solid.ExtrudedDirection.DirectionRatios);
            Assert.Equal("HEA200", profile.ProfileName.Value.Value);
            Assert.Equal(190.0, profile.OverallDepth.Value.Value);
            Assert.Equal(18.0, profile.FilletRadius.Value.Value.Value);

            // typed values in a select keep their type
            var rel = file.Entities.OfType<X3.IfcRelDefinesByProperties>().Single();
            Assert.Equal(new StepEntity[] { column, file.Entities.OfType<X3.IfcBeam>().Single() }, rel.RelatedObjects);
            var values = ((X3.IfcPropertySet)rel.RelatingPropertyDefinition).HasProperties.Cast<X3.IfcPropertySingleValue>().ToList();
            Assert.Equal("S355", ((X3.IfcLabel)values[0].NominalValue).Value);
            Assert.Equal(42.5, ((X3.IfcMassMeasure)values[1].NominalValue).Value);

            // a rendering is a shading; the colour's ratio wraps the ratio measure
            var styled = file.Entities.OfType<X3.IfcStyledItem>().Single();
            Assert.Equal(67, styled.Item.Number);
            var shading = (X3.IfcSurfaceStyleShading)((X3.IfcSurfaceStyle)styled.Styles.Single().Styles.Single()).Styles.Single();
            Assert.Equal(1.0, shading.SurfaceColour.Red.Value.Value);

            // enumerations, an unset prefix and a derived attribute
            var units = file.Entities.OfType<X3.IfcProject>().Single().UnitsInContext.Units.Cast<X3.IfcSIUnit>().ToList();
            Assert.Equal(X3.IfcUnitEnum.LENGTHUNIT, units[0].UnitType);
            Assert.Equal(X3.IfcSIPrefix.MILLI, units[0].Prefix);
            Assert.Equal(X3.IfcSIUnitName.RADIAN, units[1].Name);
            Assert.Null(units[1].Prefix);
            Assert.Null(units[0].Dimensions);

            // instances of types the schema namespace does not hold are left out
            Assert.DoesNotContain(file.Entities, e => e.Number == 20 || e.Number == 70);
        }

        [Fact]
        public void Ifc4FileReadsIntoTheIfc4Entities()
        {
            var file = IfcFile.Read(new StringReader(IfcSamples.Frame4));
            Assert.Equal(IfcSchema.IFC2X4, file.Schema);

            var column = file.Entities.OfType<X4.IfcColumn>().Single();
            Assert.Equal("C1", column.Tag.Value.Value);
            var profile = (X4.IfcIShapeProfileDef)((X4.IfcExtrudedAreaSolid)column.Representation.Representations[0].Items[0]).SweptArea;
            Assert.Equal(200.0, profile.OverallWidth.Value.Value);
            Assert.Null(profile.FlangeEdgeRadius);

            var styled = file.Entities.OfType<X4.IfcStyledItem>().Single();
            Assert.IsType<X4.IfcPresentationStyleAssignment>(styled.Styles.Single());
            var rel = file.Entities.OfType<X4.IfcRelAggregates>().Single();
            Assert.IsType<X4.IfcProject>(rel.RelatingObject);
            Assert.IsType<X4.IfcBuildingStorey>(rel.RelatedObjects.Single());
        }

        [Fact]
        public void FileWithAnUnknownSchemaIsRefused()
        {
            var error = Assert.Throws<NotSupportedException>(() => IfcFile.Read(new StringReader(IfcSamples.UnknownSchema)));
            Assert.Contains("IFC4X3_ADD2", error.Message);
        }

        [Fact]
        public void MalformedFileFailsWithItsLine()
        {
            var text = IfcSamples.Frame2X3.Replace("#43=IFCCARTESIANPOINT((1000.,0.,0.));", "#43=IFCCARTESIANPOINT((1000.,0.,0.);");
            var error = Assert.Throws<FormatException>(() => IfcFile.Read(new StringReader(text)));
            Assert.Contains("line 22", error.Message);
        }
    }
}
