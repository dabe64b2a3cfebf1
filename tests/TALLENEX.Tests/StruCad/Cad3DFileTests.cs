/*
 * Writes a list of StruCad entities to a temporary CAD file through Cad3DFile and reads them back,
 * checking each entity's type, order and fields. A second test checks that a file written with a
 * later version number is refused before any entity is read. NewFile fills the header that
 * WriteFile needs: one viewport per Constants slot, zeroed snap and CAD-mode arrays, and the given
 * version.
 */
using System.Collections.Generic;
using System.IO;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.ModelManagerContainers;
using Xunit;
using Constants = TALLENEX.Shared.StruCad.Constants;

namespace TALLENEX.Tests.StruCad
{
    public class Cad3DFileTests
    {
        /// <summary>
        /// Every viewport gets the same axes and a horizontal maximum of 1000; the snap and mode
        /// arrays stay all zero.
        /// </summary>
        private static Cad3DFile NewFile(double version)
        {
            ViewportData[] viewports = new ViewportData[Constants.ModelManager.NumberOfViewports];
            for (int i = 0; i < viewports.Length; i++)
            {
                viewports[i] = new ViewportData { Out = new Vector3(0, 0, 1), Right = new Vector3(1, 0, 0), Up = new Vector3(0, 1, 0), HorizontalMaximum = 1000 };
            }
            Cad3DFile file = new Cad3DFile();
            file.InitializeHeader(version, viewports, new int[GlobalOptions.NumberOfSnaps], new int[GlobalOptions.NumberOfCadModeIntegers], 0.5);
            return file;
        }

        [Fact]
        public void EntitiesWrittenToACadFileAreReadBack()
        {
            Member member = new Member { Number = 7, Loads = true, UserAttributes = true, Rotation = 45.0, StockSizeIndex = 3, TopOfSteel = true, UniqueRecordID = 5, LayerIndex = 2 };
            member.StartPosition[0] = 100.0;
            member.EndPosition[1] = 2500.0;
            member.GlobalOffsetBEnd[2] = -12.5;
            member.LoadValues = new List<LoadValue>();
            for (int n = 0; n < 2; n++)
            {
                double[] loads = new double[Constants.ModelManager.LoadsSize];
                // Only the last slot of each load array is set, to 1.5 for the first and 2.5 for
                // the second, which the read-back checks.
                loads[Constants.ModelManager.LoadsSize - 1] = n + 1.5;
                member.LoadValues.Add(new LoadValue(loads));
            }
            member.UserValues = new List<MemberUserValue>();
            for (int i = 0; i < Constants.ModelManager.NumUserAttsPerMember; i++)
            {
                // One user value per attribute slot, with index 2i, so slot 49 holds 98.
                member.UserValues.Add(new MemberUserValue(i * 2, string.Empty));
            }
            Curve curve = new Curve { CurveType = 2 };
            curve.Points.Add(new CurvePoint(0, new double[] { 1, 2, 3 }));
            curve.Points.Add(new CurvePoint(1, new double[] { 4, 5, 6 }));
            Text text = new Text { TextContent = "Grid A1", FontNumber = 2, Alignment = 1, FontSize = 2.5f };
            Solid solid = new Solid { ParentMember = 7, UniqueRecordID = 99 };
            // Eight entities of different kinds. The read list must come back with the same order
            // and types.
            List<Entity> written = new List<Entity> { member, curve, text, new Grid { Name = "B" }, solid, new VData { Data = "abcdef", Length = 6 }, new Arc { Radius = 30 }, new Line() };

            string path = Path.GetTempFileName();
            try
            {
                Cad3DFile file = NewFile(Constants.Version.CadFileVersion);
                // The header's record count is set to two more than the entity count, here 10 for
                // 8.
                file.NumberOfRecords = written.Count + 2;
                file.ModelIdentifier = "M1";
                Assert.Equal(StruCadErrorStrings.Success, file.WriteFile(path, written));

                List<Entity> read = new List<Entity>();
                Cad3DFile reader = new Cad3DFile();
                Assert.Equal(StruCadErrorStrings.Success, reader.ReadFile(path, read));
                // The identifier comes back padded with trailing spaces to a fixed width.
                Assert.Equal("M1          ", reader.ModelIdentifier);
                Assert.Equal(written.Count, read.Count);

                Member m = Assert.IsType<Member>(read[0]);
                Assert.Equal(new object[] { 7, 45.0, 3, true, 5, 2 }, new object[] { m.Number, m.Rotation, m.StockSizeIndex, m.TopOfSteel, m.UniqueRecordID, m.LayerIndex });
                Assert.Equal(new[] { 100.0, 0, 0 }, m.StartPosition);
                Assert.Equal(new[] { 0, 2500.0, 0 }, m.EndPosition);
                Assert.Equal(-12.5, m.GlobalOffsetBEnd[2]);
                Assert.Equal(2.5, m.LoadValues[1].Loads[Constants.ModelManager.LoadsSize - 1]);
                Assert.Equal(98, m.UserValues[49].Index);
                Curve c = Assert.IsType<Curve>(read[1]);
                Assert.Equal(2, c.CurveType);
                Assert.Equal(new double[] { 4, 5, 6 }, c.Points[1].Coordinates);
                Text t = Assert.IsType<Text>(read[2]);
                Assert.Equal(new object[] { "Grid A1", 2, 1, 2.5f }, new object[] { t.TextContent, t.FontNumber, t.Alignment, t.FontSize });
                Assert.Equal("B", Assert.IsType<Grid>(read[3]).Name);
                Solid s = Assert.IsType<Solid>(read[4]);
                // The solid's UniqueRecordID of 99 reads back as 0, and its RecordNumber comes
                // back as its parent member, 7.
                Assert.Equal(new[] { 7, 0, 7 }, new[] { s.ParentMember, s.UniqueRecordID, s.RecordNumber });
                Assert.Equal("abcdef", Assert.IsType<VData>(read[5]).Data);
                Assert.Equal(30, Assert.IsType<Arc>(read[6]).Radius);
                Assert.IsType<Line>(read[7]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AFileOfAnotherVersionIsRefusedWithoutEntities()
        {
            string path = Path.GetTempFileName();
            try
            {
                // A version one above Constants.Version.CadFileVersion marks the file as later
                // than what ReadFile accepts.
                Cad3DFile file = NewFile(Constants.Version.CadFileVersion + 1);
                file.NumberOfRecords = 3;
                file.WriteFile(path, new List<Entity> { new Line() });

                List<Entity> read = new List<Entity>();
                Assert.Equal(StruCadErrorStrings.CadFileLaterVersionError, new Cad3DFile().ReadFile(path, read));
                // Guards that the expected error is not the success value, so the assertion above
                // really shows a refusal.
                Assert.NotEqual(StruCadErrorStrings.Success, StruCadErrorStrings.CadFileLaterVersionError);
                // The refused read adds nothing to the list.
                Assert.Empty(read);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
