using System;
using System.Collections.Generic;
using StruMacFile;

namespace BIMConnect
{
    /// <summary>
    /// A designed connection: its name, design code and type, and the joints it has been applied
    /// to, each under a group id of its own.
    /// </summary>
    [Serializable]
    public class BIMConnection
    {
        public enum DESIGN_CODE
        {
            UNKNOWN = 0,
            AISC = 1,
            EC3 = 2
        }

        public enum CONNECTION
        {
            UNKNOWN = 0,
            AISC_BasePlate,
            AISC_Beam2BeamEqual,
            AISC_Beam2BeamUnequal,
            AISC_Beam2BeamEqualGroove,
            AISC_BeamSpliceBolted,
            AISC_BeamSpliceWelded,
            AISC_ColumnSplice,
            AISC_EndPlateMomentIntermediate,
            AISC_EndPlateMomentTopEdge,
            AISC_FrmMoment,
            AISC_FrmMomentDirect,
            EC3_BasePlateFixed,
            EC3_BasePlatePinned,
            EC3_Apex,
            EC3_Beam2ColumnBoltedIntermediate,
            EC3_Beam2ColumnBoltedTopEdge,
            EC3_Beam2ColumnWeldedIntermediate,
            EC3_Beam2ColumnWeldedTopEdge,
            EC3_BeamSplice,
            EC3_ColumnSplice
        }

        /// <summary>
        /// The arrangement of members a connection type joins.
        /// </summary>
        public enum CON_TEMPLATE_TYPE
        {
            Undefined = 0,
            BasePlate,
            ColumnSplice,
            BeamSplice,
            BeamToColumn
        }

        public enum STATUS_TYPE
        {
            UNDEFINED = 0,
            EMPTY,
            GEOMETRY_ERRORS,
            OK
        }

        public enum RESULT_TYPE
        {
            UNDEFINED = 0,
            EMPTY,
            RESULTSOK,
            RESULTSNG
        }

        private readonly List<BIMConnectionTopology> mAppliedTopologies = new List<BIMConnectionTopology>();

        public BIMConnection(string name, DESIGN_CODE designCode, CONNECTION connectionType)
        {
            Name = name;
            DesignCode = designCode;
            ConnectionType = connectionType;
        }

        /// <summary>
        /// The connection a connection file describes: its design code from the header and its
        /// type from the name in the connection type record, for example EndPlateMomentTopEdge.
        /// A type the design code does not have is UNKNOWN.
        /// </summary>
        public BIMConnection(string name, StruCntFile file)
            : this(name, DESIGN_CODE.UNKNOWN, CONNECTION.UNKNOWN)
        {
            if (file == null || file.Header == null)
                return;
            DesignCode = file.Header.DatType == StruMacFile.DESIGN_CODE.EC3 ? DESIGN_CODE.EC3 : DESIGN_CODE.AISC;
            CONNECTION type;
            if (file.ConnectionType != null && !string.IsNullOrEmpty(file.ConnectionType.Name) &&
                Enum.TryParse(BIMConnectionStrings.DesignCodeString(DesignCode) + "_" + file.ConnectionType.Name, true, out type))
            {
                ConnectionType = type;
            }
        }

        public string Name { get; set; }

        public DESIGN_CODE DesignCode { get; set; }

        public CONNECTION ConnectionType { get; set; }

        public CON_TEMPLATE_TYPE ConnectionTemplateType
        {
            get
            {
                switch (ConnectionType)
                {
                    case CONNECTION.AISC_BasePlate:
                    case CONNECTION.EC3_BasePlateFixed:
                    case CONNECTION.EC3_BasePlatePinned:
                        return CON_TEMPLATE_TYPE.BasePlate;
                    case CONNECTION.AISC_ColumnSplice:
                    case CONNECTION.EC3_ColumnSplice:
                        return CON_TEMPLATE_TYPE.ColumnSplice;
                    case CONNECTION.AISC_BeamSpliceBolted:
                    case CONNECTION.AISC_BeamSpliceWelded:
                    case CONNECTION.EC3_BeamSplice:
                    case CONNECTION.EC3_Apex:
                        return CON_TEMPLATE_TYPE.BeamSplice;
                    case CONNECTION.AISC_EndPlateMomentIntermediate:
                    case CONNECTION.AISC_EndPlateMomentTopEdge:
                    case CONNECTION.AISC_FrmMoment:
                    case CONNECTION.AISC_FrmMomentDirect:
                    case CONNECTION.EC3_Beam2ColumnBoltedIntermediate:
                    case CONNECTION.EC3_Beam2ColumnBoltedTopEdge:
                    case CONNECTION.EC3_Beam2ColumnWeldedIntermediate:
                    case CONNECTION.EC3_Beam2ColumnWeldedTopEdge:
                        return CON_TEMPLATE_TYPE.BeamToColumn;
                }
                return CON_TEMPLATE_TYPE.Undefined;
            }
        }

        /// <summary>
        /// The joints the connection has been applied to.
        /// </summary>
        public List<BIMConnectionTopology> AppliedTopologies
        {
            get { return mAppliedTopologies; }
        }

        /// <summary>
        /// The first group id, name_1, name_2 and so on, that no applied joint holds.
        /// </summary>
        public string GetNextAvailableGroupID()
        {
            HashSet<string> used = new HashSet<string>();
            foreach (BIMConnectionTopology t in mAppliedTopologies)
                used.Add(t.ID);
            int n = 1;
            while (used.Contains(GroupID(n)))
                n++;
            return GroupID(n);
        }

        private string GroupID(int n)
        {
            return string.Format("{0}_{1}", Name, n);
        }
    }
}
