namespace TALLENEX.Tests.Ifc
{
    /// <summary>
    /// Small IFC files made by hand: a project in millimetres with one storey, an HEA200 column
    /// 3000 long at x = 1000 and a 100 x 200 beam 5000 long along x on top of it, a property set
    /// on both and a red surface style on the beam's solid.
    /// </summary>
    static class IfcSamples
    {
        public const string ProjectGuid = "00112233-4455-6677-8899-aabbccddeeff";

        public const string Frame2X3 = @"ISO-10303-21;
HEADER;
/* made by hand */
FILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');
FILE_NAME('frame.ifc','2024-01-01T00:00:00',('Tester'),('Test'),'','','');
FILE_SCHEMA(('IFC2X3'));
ENDSEC;
DATA;
#1=IFCPROJECT('004I8pH5LcTuYPghlCtUx$',$,'Frame',$,$,$,$,(#20),#10);
#10=IFCUNITASSIGNMENT((#11,#12));
#11=IFCSIUNIT(*,.LENGTHUNIT.,.MILLI.,.METRE.);
#12=IFCSIUNIT(*,.PLANEANGLEUNIT.,$,.RADIAN.);
#20=IFCGEOMETRICREPRESENTATIONCONTEXT($,'Model',3,1.E-05,#21,$);
#21=IFCAXIS2PLACEMENT3D(#22,$,$);
#22=IFCCARTESIANPOINT((0.,0.,0.));
#30=IFCBUILDINGSTOREY('0A6omz0010080000000003',$,'Level 1',$,$,#31,$,$,.ELEMENT.,0.);
#31=IFCLOCALPLACEMENT($,#21);
#32=IFCRELAGGREGATES('0A6omz0010080000000006',$,$,$,#1,(#30));
#40=IFCCOLUMN('0A6omz0010080000000001',$,'C1','Stahlst\X2\00FC\X0\tze ''HEA''',$,#41,#45,'C1');
#41=IFCLOCALPLACEMENT(#31,#42);
#42=IFCAXIS2PLACEMENT3D(#43,$,$);
#43=IFCCARTESIANPOINT((1000.,0.,0.));
#45=IFCPRODUCTDEFINITIONSHAPE($,$,(#46));
#46=IFCSHAPEREPRESENTATION(#20,'Body','SweptSolid',(#47));
#47=IFCEXTRUDEDAREASOLID(#48,#21,#49,3000.);
#48=IFCISHAPEPROFILEDEF(.AREA.,'HEA200',#50,200.,190.,6.5,10.,18.);
#49=IFCDIRECTION((0.,0.,1.));
#50=IFCAXIS2PLACEMENT2D(#51,$);
#51=IFCCARTESIANPOINT((0.,0.));
#60=IFCBEAM('0A6omz0010080000000002',$,'B1',$,$,#61,#65,'B1');
#61=IFCLOCALPLACEMENT(#31,#62);
#62=IFCAXIS2PLACEMENT3D(#63,#64,#49);
#63=IFCCARTESIANPOINT((1000.,0.,3100.));
#64=IFCDIRECTION((1.,0.,0.));
#65=IFCPRODUCTDEFINITIONSHAPE($,$,(#66));
#66=IFCSHAPEREPRESENTATION(#20,'Body','SweptSolid',(#67));
#67=IFCEXTRUDEDAREASOLID(#68,#21,#49,5000.);
#68=IFCRECTANGLEPROFILEDEF(.AREA.,'100x200',#50,100.,200.);
#70=IFCRELCONTAINEDINSPATIALSTRUCTURE('0A6omz0010080000000007',$,$,$,(#40,#60),#30);
#80=IFCPROPERTYSET('0A6omz0010080000000005',$,'Pset_Steel',$,(#81,#82));
#81=IFCPROPERTYSINGLEVALUE('Grade',$,IFCLABEL('S355'),$);
#82=IFCPROPERTYSINGLEVALUE('Weight',$,IFCMASSMEASURE(42.5),$);
#83=IFCRELDEFINESBYPROPERTIES('0A6omz0010080000000004',$,$,$,(#40,#60),#80);
#90=IFCSTYLEDITEM(#67,(#91),$);
#91=IFCPRESENTATIONSTYLEASSIGNMENT((#92));
#92=IFCSURFACESTYLE('Red',.BOTH.,(#93));
#93=IFCSURFACESTYLERENDERING(#94,0.,$,$,$,$,$,$,.NOTDEFINED.);
#94=IFCCOLOURRGB($,1.,0.,0.);
ENDSEC;
END-ISO-10303-21;
";

        /// <summary>
        /// The same frame in IFC4: the elements carry their PredefinedType and the I-shape its
        /// flange edge radius and slope.
        /// </summary>
        public static readonly string Frame4 = Frame2X3
            .Replace("FILE_SCHEMA(('IFC2X3'))", "FILE_SCHEMA(('IFC4'))")
            .Replace(",#45,'C1');", ",#45,'C1',.COLUMN.);")
            .Replace(",#65,'B1');", ",#65,'B1',.BEAM.);")
            .Replace("6.5,10.,18.);", "6.5,10.,18.,$,$);");

        /// <summary>
        /// The IFC4 frame whose styled item holds the beam's surface style itself, as IFC4 allows,
        /// with no presentation style assignment between them.
        /// </summary>
        public static readonly string Frame4BareStyle = Frame4.Replace("IFCSTYLEDITEM(#67,(#91),$)", "IFCSTYLEDITEM(#67,(#92),$)");

        public static readonly string UnknownSchema = Frame2X3.Replace("FILE_SCHEMA(('IFC2X3'))", "FILE_SCHEMA(('IFC4X3_ADD2'))");
    }
}
