namespace TALLENEX.Shared.StruCad {
    public partial class StruCadImages {

        public static System.Drawing.Bitmap PORTLICENSE16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PORTLICENSE16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PORTLICENSE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PORTLICENSE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PORTRAIT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PORTRAIT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PORTRAIT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PORTRAIT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PORTS24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PORTS24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap POWEREDBYACECAD
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("POWEREDBYACECAD", resourceCulture))); }
        }

        public static System.Drawing.Bitmap POWEREDBYACECADWITHSPACE
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("POWEREDBYACECADWITHSPACE", resourceCulture))); }
        }

        public static System.Drawing.Bitmap POWEREDBYSTRUMIS
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("POWEREDBYSTRUMIS", resourceCulture))); }
        }

        public static System.Drawing.Bitmap POWEREDBYSTRUMISWITHSPACE
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("POWEREDBYSTRUMISWITHSPACE", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PPLATE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PPLATE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PREFERENCES32
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PREFERENCES32", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PREV16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PREV16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PREV24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PREV24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PREVIOUS16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PREVIOUS16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PREVIOUS24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PREVIOUS24", resourceCulture))); }
        }

        public static System.Drawing.Icon PRINT_ICON
        {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("PRINT_ICON", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINT32
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINT32", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTCALC24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTCALC24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTCHECKED16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTCHECKED16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTCHECKED24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTCHECKED24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTERS16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTERS16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTERS24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTERS24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTPREVIEW16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTPREVIEW16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTPREVIEW24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTPREVIEW24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTQUICK16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTQUICK16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PRINTQUICK24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PRINTQUICK24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PROFILE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PROFILE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PROPCONS24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PROPCONS24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PROPS24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PROPS24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PURGE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PURGE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PURGELIB24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PURGELIB24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PURGELINE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PURGELINE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PURGEMAC24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PURGEMAC24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PUTALLIB24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PUTALLIB24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PUTEAVES24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PUTEAVES24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PUTFIT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PUTFIT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PUTISSUE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PUTISSUE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PUTISSUELARGE
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PUTISSUELARGE", resourceCulture))); }
        }

        public static System.Drawing.Icon PUTISSUESMALL
        {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("PUTISSUESMALL", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PUTISSUESMALL1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PUTISSUESMALL1", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PUTLIB24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PUTLIB24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PYLONE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PYLONE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PZI24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PZI24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap PZO24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PZO24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap QUERY24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("QUERY24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RAD24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RAD24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RAP24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RAP24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RCAD24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RCAD24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RDIMS24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RDIMS24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap READARF24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("READARF24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap READJST24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("READJST24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RECENT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RECENT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RECENT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RECENT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RECORD16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RECORD16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RECOVERFROMMODEL16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RECOVERFROMMODEL16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RECOVERFROMMODEL24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RECOVERFROMMODEL24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RECTANG24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RECTANG24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RECTANGLE
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RECTANGLE", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REDO24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REDO24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REDOSMALL
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REDOSMALL", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REDRAW24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REDRAW24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFERENCE16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFERENCE16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFERENCE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFERENCE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFRESH16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFRESH16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFRESH24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFRESH24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFRESHFOLDER16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFRESHFOLDER16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFRESHFOLDER24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFRESHFOLDER24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFRESHGRID16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFRESHGRID16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFRESHGRID24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFRESHGRID24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFRESHSERVER16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFRESHSERVER16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REFRESHSERVER24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REFRESHSERVER24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RELATIVE16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RELATIVE16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RELATIVE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RELATIVE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMARK24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMARK24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOTEMUBUILDING16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOTEMUBUILDING16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOTEMUBUILDING24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOTEMUBUILDING24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVE
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVE", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVE16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVE16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVECHECKIN16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVECHECKIN16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVECHECKIN24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVECHECKIN24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVECHECKOUT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVECHECKOUT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVECHECKOUT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVECHECKOUT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEGETLATEST16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEGETLATEST16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEGETLATEST24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEGETLATEST24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVELIGHT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVELIGHT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVELIGHT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVELIGHT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEMATERIAL16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEMATERIAL16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEMATERIAL24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEMATERIAL24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEMODEL16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEMODEL16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEMODEL24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEMODEL24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEMODELFROMUSER
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEMODELFROMUSER", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEUNDOCHECKOUT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEUNDOCHECKOUT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEUNDOCHECKOUT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEUNDOCHECKOUT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEUSERFROMMODEL
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEUSERFROMMODEL", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REMOVEUSERFROMMODEL24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REMOVEUSERFROMMODEL24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RENAME16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RENAME16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RENAME24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RENAME24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RENAME32
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RENAME32", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REPLACE16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REPLACE16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REPLACE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REPLACE24", resourceCulture))); }
        }

        public static System.Drawing.Icon REPORT_ICON
        {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("REPORT_ICON", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REPORT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REPORT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REPORT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REPORT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REPORT32
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REPORT32", resourceCulture))); }
        }

        public static System.Drawing.Icon REPORTEXECUTE_ICON
        {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("REPORTEXECUTE_ICON", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REPORTEXECUTE16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REPORTEXECUTE16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REPORTEXECUTE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REPORTEXECUTE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REPORTEXECUTE32
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REPORTEXECUTE32", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESETVIEW16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESETVIEW16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTANY24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTANY24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTFIRST24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTFIRST24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTLAST24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTLAST24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTNTAG24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTNTAG24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTORE
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTORE", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTORE_LAYERS16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTORE_LAYERS16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTORE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTORE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTOREFONT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTOREFONT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTOREFONT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTOREFONT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RESTPTAG24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RESTPTAG24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RETURNLICENSE16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RETURNLICENSE16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RETURNLICENSE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RETURNLICENSE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REV_IN24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REV_IN24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap REV_SDNF24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("REV_SDNF24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RFIACK16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RFIACK16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RFIACK24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RFIACK24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RFIACK32
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RFIACK32", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RFIRESPONSE16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RFIRESPONSE16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RFIRESPONSE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RFIRESPONSE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RFIRESPONSE32
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RFIRESPONSE32", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RIGHT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RIGHT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RIGHT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RIGHT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap ROTATE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ROTATE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap ROTATEVIEW16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ROTATEVIEW16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap ROTATEVIEW24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ROTATEVIEW24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap ROTMEM24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ROTMEM24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap ROTREF24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ROTREF24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap ROW16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ROW16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap ROW24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ROW24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RPTIN24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RPTIN24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RTFEDITOR16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RTFEDITOR16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RTFEDITOR24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RTFEDITOR24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap RUN24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RUN24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SAVE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SAVE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SAVEVIEWPOINT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SAVEVIEWPOINT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SCALE24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SCALE24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SCALEREF24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SCALEREF24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SCOPY24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SCOPY24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SDNF_IN24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SDNF_IN24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SDNF_OUT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SDNF_OUT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SEARCHBUTTON16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SEARCHBUTTON16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SEARCHBUTTON24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SEARCHBUTTON24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SEARCHCOMMAND16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SEARCHCOMMAND16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SECTION24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SECTION24", resourceCulture))); }
        }

        public static System.Drawing.Icon SECTIONMANAGER
        {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("SECTIONMANAGER", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SECTIONMANAGER16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SECTIONMANAGER16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SECTIONMANAGER24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SECTIONMANAGER24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SELECT16
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SELECT16", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SELECT24
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SELECT24", resourceCulture))); }
        }

        public static System.Drawing.Bitmap SELECT32
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SELECT32", resourceCulture))); }
        }
    }
}
