using BIMConnect.Tools;

namespace BIMConnect
{
    /// <summary>
    /// BIMConnection Strings
    /// </summary>
    public static class BIMConnectionStrings
    {
        /// <summary>
        /// BIMConnect Display Name
        /// </summary>
        public static string BIMConnectionDisplayNameCaption
        {
            // The captions come from StruCadSystemStrings. The texts further down are fixed
            // English literals.
            get { return TALLENEX.Shared.StruCad.StruCadSystemStrings.BIMConnectionDisplayNameCaption; }
        }

        /// <summary>
        /// BIMConnect Primary View Title
        /// </summary>
        public static string BIMConnectCaption
        {
            get { return TALLENEX.Shared.StruCad.StruCadSystemStrings.BIMConnectCaption; }
        }
        /// <summary>
        /// A Caption displayed when the user attempts to delete a materialized connection
        /// </summary>
        public static string BIMConnectPromptDelete
        {
            get { return TALLENEX.Shared.StruCad.StruCadSystemStrings.BIMConnectPromptDelete; }
        }
        /// <summary>
        /// An error message displayed when a connection already exists with the given name
        /// </summary>
        public static string BIMConnectNameExists
        {
            get { return TALLENEX.Shared.StruCad.StruCadSystemStrings.BIMConnectNameExists; }
        }
        
        //Connection Column member properties strings
        /// <summary>
        /// A Short Description of a BIMConnection Column Member for its GUI Representation
        /// </summary>
        public static string BIMConnectionColumnProp
        {
            // Callers fill these with string.Format: {0} is the section and {1} the grade. The
            // column and primary beam texts take two arguments.
            get { return "Column (Section : {0}, Grade : {1})"; }
        }
        /// <summary>
        /// A Short Description of a BIMConnection Column Above Member for its GUI Representation
        /// </summary>
        public static string BIMConnectionColAboveProp
        {
            get { return "Column Above (Section : {0}, Grade : {1})"; }
        }
        /// <summary>
        /// A Short Description of a BIMConnection Column Below Member for its GUI Representation
        /// </summary>
        public static string BIMConnectionColBelowProp
        {
            get { return "Column Below (Section : {0}, Grade : {1})"; }
        }
        /// <summary>
        /// A Short Description of a BIMConnection Primary Beam Member for its GUI Representation
        /// </summary>
        public static string BIMConnectionPrimaryBeamProp
        {
            get { return "Primary Beam (Section : {0}, Grade : {1})"; }
        }
        /// <summary>
        /// A Short Description of a BIMConnection Left Beam Member for its GUI Representation
        /// </summary>
        public static string BIMConnectionLeftBeamProp
        {
            // The side beam texts take four arguments. {2:f0} shows the angle with no decimals and
            // {3:f3} the Y offset with three, so 44.6 and 0.0124 appear as "45" and "0.012".
            get { return "Left Beam (Section : {0}, Grade : {1}, Angle : {2:f0}, YOffset : {3:f3})"; }
        }
        /// <summary>
        /// A Short Description of a BIMConnection Right Beam Member for its GUI Representation
        /// </summary>
        public static string BIMConnectionRightBeamProp
        {
            get { return "Right Beam (Section : {0}, Grade : {1}, Angle : {2:f0}, YOffset : {3:f3})"; }
        }

        /// <summary>
        /// An Error Message for when the currently set connection name exceeds the maximum length allowed
        /// </summary>
        public static string BIMConnectNameMaxLengthErrorQuestion
        {
            // This is built on each access from BIMConnectManager.MaxConnectionNameLength. {0}
            // appears twice and both places get the same limit.
            get { return string.Format("Connection name can not contain more than {0} characters! Change it using first {0} characters?", BIMConnectManager.MaxConnectionNameLength); }
        }

        /// <summary>
        /// An Error Message for when BIMConnect address an internal error because of invalid data has been found in a coonection and it can not be further processed 
        /// </summary>
        public static string BIMConnectInvalidDataError
        {
            get { return "Unexpected error! Invalid data found."; }
        }

        /// <summary>
        /// An Error Message for when the specified connection is not supported for design
        /// </summary>
        public static string BIMConnectConnectionNotSupported
        {
            get { return "Specified connection is not supported for design."; }
        }

        /// <summary>
        /// A description string of the given design code
        /// </summary>
        /// <param name="dcode"></param>
        /// <returns></returns>
        public static string DesignCodeString(BIMConnection.DESIGN_CODE dcode)
        {
            string dcs;
            // UNKNOWN and any unlisted value, including an int cast to the enum, yield "Unknown".
            switch (dcode)
            {
                case BIMConnection.DESIGN_CODE.AISC:
                    dcs = "AISC";
                    break;
                case BIMConnection.DESIGN_CODE.EC3:
                    dcs = "EC3";
                    break;
                case BIMConnection.DESIGN_CODE.UNKNOWN:
                default:
                    dcs = "Unknown";
                    break;
            }
            return dcs;
        }


        /// <summary>
        /// A description string of the given connection type
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static string ConnectionTypeString(BIMConnection.CONNECTION ct)
        {
            string cots;
            // Some AISC and EC3 types share a text, for example both column splices give
            // "ColumnSplice". The text alone therefore does not identify the design code;
            // DesignCodeString supplies that. Unlisted values yield "Unknown".
            switch (ct)
            {
                case BIMConnection.CONNECTION.UNKNOWN:
                    cots = "Unknown";
                    break;
                //AISC Specifics
                case BIMConnection.CONNECTION.AISC_BasePlate:
                    cots = "BasePlate";
                    break;
                case BIMConnection.CONNECTION.AISC_Beam2BeamEqual:
                    cots = "Beam2BeamEqual";
                    break;
                case BIMConnection.CONNECTION.AISC_Beam2BeamUnequal:
                    cots = "Beam2BeamUnequal";
                    break;
                case BIMConnection.CONNECTION.AISC_Beam2BeamEqualGroove:
                    cots = "Beam2BeamEqualGroove";
                    break;
                case BIMConnection.CONNECTION.AISC_BeamSpliceBolted:
                    cots = "BeamSpliceBolted";
                    break;
                case BIMConnection.CONNECTION.AISC_BeamSpliceWelded:
                    cots = "BeamSpliceWelded";
                    break;
                case BIMConnection.CONNECTION.AISC_ColumnSplice:
                    cots = "ColumnSplice";
                    break;
                case BIMConnection.CONNECTION.AISC_EndPlateMomentIntermediate:
                    cots = "EndPlateMomentIntermediate";
                    break;
                case BIMConnection.CONNECTION.AISC_EndPlateMomentTopEdge:
                    cots = "EndPlateMomentTopEdge";
                    break;
                case BIMConnection.CONNECTION.AISC_FrmMoment:
                    cots = "FrmMoment";
                    break;
                case BIMConnection.CONNECTION.AISC_FrmMomentDirect:
                    cots = "FrmMomentDirect";
                    break;
                //EC3 Specifics
                case BIMConnection.CONNECTION.EC3_BasePlateFixed:
                    cots = "BasePlateFixed";
                    break;
                case BIMConnection.CONNECTION.EC3_BasePlatePinned:
                    cots = "BasePlatePinned";
                    break;
                case BIMConnection.CONNECTION.EC3_Apex:
                    cots = "Apex";
                    break;
                case BIMConnection.CONNECTION.EC3_Beam2ColumnBoltedIntermediate:
                    cots = "Beam2ColumnBoltedIntermidiate";
                    break;
                case BIMConnection.CONNECTION.EC3_Beam2ColumnWeldedIntermediate:
                    cots = "Beam2ColumnWeldedIntermidiate";
                    break;
                case BIMConnection.CONNECTION.EC3_BeamSplice:
                    cots = "BeamSplice";
                    break;
                case BIMConnection.CONNECTION.EC3_ColumnSplice:
                    cots = "ColumnSplice";
                    break;
                default:
                    cots = "Unknown";
                    break;
            }
            return cots;
        }

        /// <summary>
        /// A description string of the given status type
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string StatusString(BIMConnection.STATUS_TYPE status)
        {
            string ss;
            // UNDEFINED and any unlisted value yield "Undefined".
            switch (status)
            {
                case BIMConnection.STATUS_TYPE.EMPTY:
                    ss = "Empty Connection";
                    break;
                case BIMConnection.STATUS_TYPE.GEOMETRY_ERRORS:
                    ss = "Geometry Errors Found";
                    break;
                case BIMConnection.STATUS_TYPE.OK:
                    ss = "OK";
                    break;
                case BIMConnection.STATUS_TYPE.UNDEFINED:
                default:
                    ss = "Undefined";
                    break;
            }
            return ss;
        }

        /// <summary>
        /// A desccription string of the given result type
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public static string ResultString(BIMConnection.RESULT_TYPE r)
        {
            string rs;
            // RESULTSNG is shown as "Results with Errors". UNDEFINED and any unlisted value yield
            // "Undefined".
            switch (r)
            {
                case BIMConnection.RESULT_TYPE.EMPTY:
                    rs = "No results";
                    break;
                case BIMConnection.RESULT_TYPE.RESULTSNG:
                    rs = "Results with Errors";
                    break;
                case BIMConnection.RESULT_TYPE.RESULTSOK:
                    rs = "Results OK";
                    break;
                case BIMConnection.RESULT_TYPE.UNDEFINED:
                default:
                    rs = "Undefined";
                    break;
            }
            return rs;
        }
    }
}
