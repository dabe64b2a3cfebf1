/*
 * Writes small IFC texts from the IfcSamples strings into a temp folder, imports them through
 * IfcImport, and checks the resulting model. Most tests patch a sample frame holding column C1 and
 * beam B1 with string Replace: they insert new entities just before the text "#90=" and swap one
 * representation. String.Replace leaves the text unchanged when it finds nothing, so each test
 * relies on those exact substrings being in the samples. Import runs the import on its background
 * worker and blocks until the completed event hands back an ImportResult. Schemas are varied by
 * replacing the quoted 'IFC2X3' in the IFC2X3 sample.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.Ifc
{
    public class IfcImportTests
    {
        /// <summary>
        /// Runs the import on its background worker as the control does and waits for its result.
        /// </summary>
        static ImportResult Import(string fileName)
        {
            // Clearing the context makes the BackgroundWorker raise its completed event on a
            // thread-pool thread instead of posting it to a context that this blocked thread would
            // have to pump.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                var import = new IfcImport(fileName, false);
                ImportResult result = null;
                using (var done = new ManualResetEvent(false))
                {
                    import.BackgroundWorker.RunWorkerCompleted += (sender, e) => { result = (ImportResult)e.Result; done.Set(); };
                    import.AsynchronousRead();
                    // A two-minute limit makes a stalled import fail the test instead of hanging
                    // it.
                    Assert.True(done.WaitOne(TimeSpan.FromMinutes(2)));
                }
                // The result is set on the worker's thread before done.Set, so it is visible here
                // once WaitOne has returned.
                return result;
            }
            finally
            {
                // The caller's synchronization context is put back even when the import or the
                // wait assertion fails.
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        static string TempFile(string name)
        {
            // Files share one subfolder of the temp path and are overwritten by name on each run;
            // nothing here deletes them.
            var folder = Path.Combine(Path.GetTempPath(), "TALLENEX.Tests.Ifc");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        static T Attribute<T>(Entity entity, string key)
        {
            T value;
            // A missing attribute fails with the key as the message, so the output names the wrong
            // key.
            Assert.True(entity.GetAttribute(key, out value), key);
            return value;
        }

        static void AssertBox(Box box, double x0, double y0, double z0, double x1, double y1, double z1)
        {
            // Rounding to three decimals absorbs floating-point noise from the placements, while
            // differences of about 0.001 and more still fail.
            Assert.Equal(new[] { x0, y0, z0, x1, y1, z1 },
                new[] { box.MinPoint.X, box.MinPoint.Y, box.MinPoint.Z, box.MaxPoint.X, box.MaxPoint.Y, box.MaxPoint.Z }.Select(v => Math.Round(v, 3)).ToArray());
        }

        [Theory]
        [InlineData("IFC2X3")]
        [InlineData("IFC4")]
        public void FrameOpensAsAModelWithItsElementsAttributesColourAndSolids(string schema)
        {
            var fileName = TempFile("frame" + schema + ".ifc");
            // Both schemas describe the same frame, so the same expectations below apply to each.
            File.WriteAllText(fileName, schema == "IFC4" ? IfcSamples.Frame4 : IfcSamples.Frame2X3);

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            var model = Assert.Single(result.Document.Models);
            // The expected model name is the file name without its .ifc extension.
            Assert.Equal("frame" + schema, model.Name);
            Assert.Equal(StruWalkerModel.ModelSource.IFC, model.Source);
            Assert.Equal(IfcSamples.ProjectGuid, model.Identifier);
            Assert.Equal(2, model.Entities.Count);

            var column = model.Entities.Single(e => e.Name == "C1");
            Assert.Equal("IfcColumn", Attribute<string>(column, "ElementType"));
            Assert.Equal("0A6omz0010080000000001", Attribute<string>(column, "GlobalId"));
            Assert.Equal("HEA200", Attribute<string>(column, "ProfileDefName"));
            // The key is "Grade" followed by typeof(string)'s text, System.String.
            Assert.Equal("S355", Attribute<string>(column, "Grade" + typeof(string)));
            Assert.Equal(BaseImport.MemberColor.ToArgb(), column.InitialColor.ToArgb());
            // The column is 200 across in x and 190 in y about x = 1000, and rises 3000 from z =
            // 0.
            AssertBox(column.WorldBoundingBox, 900, -95, 0, 1100, 95, 3000);

            var beam = model.Entities.Single(e => e.Name == "B1");
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), beam.InitialColor.ToArgb());
            // The beam runs 5000 along x from 1000, with its 100 x 200 rectangle lying 200 across
            // in y and 100 high in z.
            AssertBox(beam.WorldBoundingBox, 1000, -100, 3050, 6000, 100, 3150);
        }

        [Fact]
        public void Ifc4SurfaceStyleHeldByTheStyledItemItselfGivesItsColour()
        {
            var fileName = TempFile("barestyle.ifc");
            File.WriteAllText(fileName, IfcSamples.Frame4BareStyle);

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            var beam = result.Document.Models.Single().Entities.Single(e => e.Name == "B1");
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), beam.InitialColor.ToArgb());
        }

        [Fact]
        public void Ifc4WithALuminousIntensityUnitInCandelaOpens()
        {
            var fileName = TempFile("candela.ifc");
            // Adds #13 to the unit assignment list and defines it as a candela unit just before
            // #20; the import must still succeed with both elements.
            File.WriteAllText(fileName, IfcSamples.Frame4.Replace("((#11,#12))", "((#11,#12,#13))")
                .Replace("#20=", "#13=IFCSIUNIT(*,.LUMINOUSINTENSITYUNIT.,$,.CANDELA.);\n#20="));

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            Assert.Equal(2, result.Document.Models.Single().Entities.Count);
        }

        [Theory]
        [InlineData("IFC2X")]
        [InlineData("IFC2X2")]
        public void FileWithAMonetaryUnitOpens(string schema)
        {
            var fileName = TempFile("monetary" + schema + ".ifc");
            // The same patch with a monetary unit, under the older IFC2X and IFC2X2 schema names.
            File.WriteAllText(fileName, IfcSamples.Frame2X3.Replace("'IFC2X3'", "'" + schema + "'").Replace("((#11,#12))", "((#11,#12,#13))")
                .Replace("#20=", "#13=IFCMONETARYUNIT(.EUR.);\n#20="));

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            Assert.NotEmpty(result.Document.Models.Single().Entities);
        }

        [Fact]
        public void Ifc2X2FillOfAnOpeningWithoutGeometryOpens()
        {
            var fileName = TempFile("fill.ifc");
            // Inserts an opening element without a representation, plus a fills relation between
            // it and #60; the import is expected to keep exactly the two original elements.
            File.WriteAllText(fileName, IfcSamples.Frame2X3.Replace("'IFC2X3'", "'IFC2X2'").Replace("#90=",
                "#100=IFCOPENINGELEMENT('0A6omz0010080000000008',$,'O1',$,$,#41,$,$);\n#101=IFCRELFILLSELEMENT('0A6omz0010080000000009',$,$,$,#100,#60);\n#90="));

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            Assert.Equal(2, result.Document.Models.Single().Entities.Count);
        }

        [Theory]
        [InlineData("IFC2X2")]
        [InlineData("IFC2X3")]
        [InlineData("IFC4")]
        public void LShapeWithoutAWidthHasEqualLegs(string schema)
        {
            var fileName = TempFile("angle" + schema + ".ifc");
            var frame = schema == "IFC4" ? IfcSamples.Frame4 : IfcSamples.Frame2X3.Replace("'IFC2X3'", "'" + schema + "'");
            // The L-shape has depth 100 and thickness 10, with its width left unset ($). IFC4's
            // L-shape definition has two fewer trailing attributes than the earlier schemas, hence
            // the shorter argument list.
            File.WriteAllText(fileName, frame.Replace("IFCRECTANGLEPROFILEDEF(.AREA.,'100x200',#50,100.,200.)",
                "IFCLSHAPEPROFILEDEF(.AREA.,'L100x10',#50,100.,$,10.,$,$,$" + (schema == "IFC4" ? ")" : ",$,$)")));

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            var beam = result.Document.Models.Single().Entities.Single(e => e.Name == "B1");
            // Equal legs of 100 make the beam 100 across in y, -50..50, and 100 high in z.
            AssertBox(beam.WorldBoundingBox, 1000, -50, 3050, 6000, 50, 3150);
        }

        [Theory]
        [InlineData("IFC2X")]
        [InlineData("IFC2X2")]
        [InlineData("IFC2X3")]
        [InlineData("IFC4")]
        public void BooleanResultBodyIsChosenOverTheAxis(string schema)
        {
            var fileName = TempFile("boolean" + schema + ".ifc");
            var frame = schema == "IFC4" ? IfcSamples.Frame4 : IfcSamples.Frame2X3.Replace("'IFC2X3'", "'" + schema + "'");
            // The body becomes a Clipping representation of a difference between the original
            // extrusion #67 and a new 100-long extrusion, and an Axis polyline is added as a
            // second representation. The expected box is that of the plain beam, so the geometry
            // must come from the body, not from the axis line.
            File.WriteAllText(fileName, frame.Replace("IFCPRODUCTDEFINITIONSHAPE($,$,(#66))", "IFCPRODUCTDEFINITIONSHAPE($,$,(#66,#201))")
                .Replace("'SweptSolid',(#67))", "'Clipping',(#200))")
                .Replace("#90=", "#200=IFCBOOLEANRESULT(.DIFFERENCE.,#67,#202);\n#201=IFCSHAPEREPRESENTATION(#20,'Axis','Curve3D',(#203));\n" +
                    "#202=IFCEXTRUDEDAREASOLID(#68,#21,#49,100.);\n#203=IFCPOLYLINE((#22,#204));\n#204=IFCCARTESIANPOINT((5000.,0.,0.));\n#90="));

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            var beam = result.Document.Models.Single().Entities.Single(e => e.Name == "B1");
            AssertBox(beam.WorldBoundingBox, 1000, -100, 3050, 6000, 100, 3150);
        }

        /// <summary>
        /// The beam of the frame in the given schema with a quarter-disc of radius 50 as its
        /// profile: the given segments, defined from #215 on in curves, closed by a polyline
        /// through the given points.
        /// </summary>
        static string QuarterDiscBeam(string schema, string segments, string polylinePoints, string curves)
        {
            // Swaps the beam's rectangle for closed profile #210: the caller's segments followed
            // by #211, a polyline that closes the shape. #213 and #214 are the points (0,50) and
            // (50,0) that callers pass as polyline points.
            var frame = schema == "IFC4" ? IfcSamples.Frame4 : IfcSamples.Frame2X3.Replace("'IFC2X3'", "'" + schema + "'");
            return frame.Replace("IFCRECTANGLEPROFILEDEF(.AREA.,'100x200',#50,100.,200.)", "IFCARBITRARYCLOSEDPROFILEDEF(.AREA.,'Q50',#210)")
                .Replace("#90=", "#210=IFCCOMPOSITECURVE((" + segments + ",#211),.F.);\n#211=IFCCOMPOSITECURVESEGMENT(.CONTINUOUS.,.T.,#212);\n" +
                    "#212=IFCPOLYLINE((" + polylinePoints + "));\n#213=IFCCARTESIANPOINT((0.,50.));\n#214=IFCCARTESIANPOINT((50.,0.));\n" + curves + "#90=");
        }

        [Theory]
        [InlineData("IFC2X")]
        [InlineData("IFC2X2")]
        [InlineData("IFC2X3")]
        [InlineData("IFC4")]
        public void ArcOnACircleWithoutAReferenceDirectionStartsOnX(string schema)
        {
            var fileName = TempFile("circle" + schema + ".ifc");
            // One arc on a circle of radius 50 placed by #50, trimmed from parameter 0 to a
            // quarter turn, then closed by the polyline through #213, #51 and #214.
            File.WriteAllText(fileName, QuarterDiscBeam(schema, "#215", "#213,#51,#214",
                "#215=IFCCOMPOSITECURVESEGMENT(.CONTINUOUS.,.T.,#216);\n#216=IFCTRIMMEDCURVE(#219,(IFCPARAMETERVALUE(0.)),(IFCPARAMETERVALUE(1.5707963267949)),.T.,.PARAMETER.);\n#219=IFCCIRCLE(#50,50.);\n"));

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            var beam = result.Document.Models.Single().Entities.Single(e => e.Name == "B1");
            // A quarter disc of radius 50 gives a 50 by 50 box, here y -50..0 and z 3100..3150
            // along the full beam length.
            AssertBox(beam.WorldBoundingBox, 1000, -50, 3100, 6000, 0, 3150);
        }

        [Theory]
        [InlineData("IFC2X2")]
        [InlineData("IFC2X3")]
        [InlineData("IFC4")]
        public void RodBentOnACircleWithoutAnAxisOrAReferenceDirectionLiesInXY(string schema)
        {
            var fileName = TempFile("rod" + schema + ".ifc");
            var frame = schema == "IFC4" ? IfcSamples.Frame4 : IfcSamples.Frame2X3.Replace("'IFC2X3'", "'" + schema + "'");
            // The column's extrusion becomes a disk of radius 10 swept along a quarter of a circle
            // of radius 1000 placed by #21.
            File.WriteAllText(fileName, frame.Replace("IFCEXTRUDEDAREASOLID(#48,#21,#49,3000.)", "IFCSWEPTDISKSOLID(#230,10.,$,$,$)")
                .Replace("#90=", "#230=IFCTRIMMEDCURVE(#231,(IFCPARAMETERVALUE(0.)),(IFCPARAMETERVALUE(1.5707963267949)),.T.,.PARAMETER.);\n#231=IFCCIRCLE(#21,1000.);\n#90="));

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            var rod = result.Document.Models.Single().Entities.Single(e => e.Name == "C1");
            // The expected box fits a quarter arc about (1000, 0) from (2000, 0) to (1000, 1000)
            // in the XY plane. The radius-10 disk adds 10 beyond those ends and ±10 in z, giving x
            // 1000..2010 and y 0..1010.
            AssertBox(rod.WorldBoundingBox, 1000, 0, -10, 2010, 1010, 10);
        }

        [Theory]
        [InlineData("IFC2X")]
        [InlineData("IFC2X2")]
        [InlineData("IFC2X3")]
        [InlineData("IFC4")]
        public void CurvesTrimmedAgainstTheirSenseByParametersEndAtThoseParameters(string schema)
        {
            var fileName = TempFile("sense" + schema + ".ifc");
            // Both segments use sense .F. with their trims given end first: the arc from a quarter
            // turn back to 0, and the line from 50 back to 0. The polyline from #51 to (0,50) then
            // closes the profile.
            File.WriteAllText(fileName, QuarterDiscBeam(schema, "#215,#217", "#51,#213",
                "#215=IFCCOMPOSITECURVESEGMENT(.CONTINUOUS.,.T.,#216);\n#216=IFCTRIMMEDCURVE(#219,(IFCPARAMETERVALUE(1.5707963267949)),(IFCPARAMETERVALUE(0.)),.F.,.PARAMETER.);\n#219=IFCCIRCLE(#220,50.);\n" +
                "#220=IFCAXIS2PLACEMENT2D(#51,#221);\n#221=IFCDIRECTION((1.,0.));\n" +
                "#217=IFCCOMPOSITECURVESEGMENT(.CONTINUOUS.,.T.,#218);\n#218=IFCTRIMMEDCURVE(#222,(IFCPARAMETERVALUE(50.)),(IFCPARAMETERVALUE(0.)),.F.,.PARAMETER.);\n#222=IFCLINE(#51,#223);\n#223=IFCVECTOR(#221,1.);\n"));

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            var beam = result.Document.Models.Single().Entities.Single(e => e.Name == "B1");
            // This is the same box as the quarter disc traced forward, so the reversed trims must
            // cover that quarter and not the other three quarters of the circle.
            AssertBox(beam.WorldBoundingBox, 1000, -50, 3100, 6000, 0, 3150);
        }

        [Fact]
        public void IfcZipOpensFromTheIfcFileItHolds()
        {
            var fileName = TempFile("frame.ifczip");
            // Ionic.Zip builds a .ifczip archive holding the frame sample as a single frame.ifc
            // entry.
            using (var zip = new ZipFile())
            {
                zip.AddEntry("frame.ifc", IfcSamples.Frame2X3);
                zip.Save(fileName);
            }

            var result = Import(fileName);

            Assert.Null(result.ErrorMessage);
            Assert.Equal(2, result.Document.Models.Single().Entities.Count);
        }

        [Fact]
        public void FileWithAnUnknownSchemaIsRefused()
        {
            var fileName = TempFile("unknown.ifc");
            File.WriteAllText(fileName, IfcSamples.UnknownSchema);

            var result = Import(fileName);

            Assert.Null(result.Document);
            // Only part of the message is matched, so its wording may change around that schema
            // name.
            Assert.Contains("IFC4X3_ADD2", result.ErrorMessage);
        }
    }
}
