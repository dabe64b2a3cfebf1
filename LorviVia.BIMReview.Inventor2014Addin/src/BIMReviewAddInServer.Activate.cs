using System.Drawing;
using TALLENEX.Shared.Geometry;
using Inventor;
using SolidModel = TALLENEX.Shared.Geometry.SolidModel;

namespace LorviVia.BIMReview.Inventor2014Addin
{
    public partial class BIMReviewAddInServer
    {
        /// <summary>
        /// Called by Inventor when it loads the add-in. Keeps the application, defines the export
        /// button and listens for the user interface being reset; on the first load the button is
        /// placed on the ribbon or, in the classic interface, on the assembly panel bar.
        /// </summary>
        public void Activate(ApplicationAddInSite addInSiteObject, bool firstTime)
        {
            mInventorApplication = addInSiteObject.Application;
            mClientId = AddInGuid(GetType());

            UserInterfaceManager userInterfaceManager = mInventorApplication.UserInterfaceManager;
            bool ribbonInterface = userInterfaceManager.InterfaceStyle == InterfaceStyleEnum.kRibbonInterface;
            int largeIconSize = ribbonInterface ? DefaultLargeIconSize : AlternateLargeIconSize;

            // The add-in ships no icon images, so the button shows blank ones of the sizes the interface uses.
            mExportButton = mInventorApplication.CommandManager.ControlDefinitions.AddButtonDefinition(
                "Export to BIMReview", "BIMReviewExport", mClientId,
                new Bitmap(SmallIconSize, SmallIconSize), new Bitmap(largeIconSize, largeIconSize));
            mExportButton.OnExecute += ExportButton_OnExecute;

            mToolEvents = userInterfaceManager.UserInterfaceEvents;
            mToolEvents.OnResetCommandBars += ToolEvents_OnResetCommandBars;
            mToolEvents.OnResetEnvironments += ToolEvents_OnResetEnvironments;
            mToolEvents.OnResetRibbonInterface += ToolEvents_OnResetRibbonInterface;

            if (firstTime)
            {
                if (ribbonInterface)
                {
                    CreateOrUpdateRibbonTools();
                }
                else
                {
                    CreateOrUpdateClassicTools();
                }
            }
        }

        /// <summary>
        /// Planes and cylinders become the matching surfaces; a cylinder is a cone whose side stands
        /// at 90 degrees. Any other surface gives null, and the caller leaves that face out.
        /// </summary>
        private SolidModel.Surface CreateSurfaceFromInventorFace(Inventor.Face inventorFace)
        {
            switch (inventorFace.SurfaceType)
            {
                case SurfaceTypeEnum.kPlaneSurface:
                    var inventorPlane = (Inventor.Plane)inventorFace.Geometry;

                    return new SolidModel.Plane(new Vector3(inventorPlane.RootPoint.X, inventorPlane.RootPoint.Y, inventorPlane.RootPoint.Z),
                                                new Vector3(inventorPlane.Normal.X, inventorPlane.Normal.Y, inventorPlane.Normal.Z));
                case SurfaceTypeEnum.kCylinderSurface:
                    var inventorCylinder = (Inventor.Cylinder)inventorFace.Geometry;

                    return new SolidModel.Cone(new Vector3(inventorCylinder.BasePoint.X, inventorCylinder.BasePoint.Y, inventorCylinder.BasePoint.Z),
                                               new Vector3(inventorCylinder.AxisVector.X, inventorCylinder.AxisVector.Y, inventorCylinder.AxisVector.Z).GetNormalizedCopy(),
                                               inventorCylinder.Radius, 90);
                default:
                    return null;
            }
        }
    }
}
