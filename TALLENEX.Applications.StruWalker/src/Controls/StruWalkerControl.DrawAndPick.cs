using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections;

using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Shared.Clash;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.ModelObjects;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Imports;

using Bentley.IModel.Core;








namespace TALLENEX.Applications.StruWalker.Controls
{
	public partial class StruWalkerControl : BaseControl, IUnitsProvider
	{
		#region ModelChanged Event
		protected void OnModelChanged()
		{ 
			//When a new model is loaded reinitialise the 
			//camera so that the model is first sensibly viewed.
			if (this.mView3DControl != null)
			{
				mView3DControl.InitializeCamera(this.mStruWalkerDocument.BoundingBox);
			}

			// The handler is removed before it is added, so loading several models never attaches
			// it twice.
			mStruWalkerDocument.BoundingBoxChanged -= new EventHandler(StruWalkerDocument_BoundingBoxChanged);
			mStruWalkerDocument.BoundingBoxChanged += new EventHandler(StruWalkerDocument_BoundingBoxChanged);

			if (this.mModelChangedHandlers != null)
			{
				if (IsHandleCreated)
				{
					// Subscribers can touch UI, so the event is marshalled to the UI thread.
					// Nothing is raised before the handle exists, because Invoke needs a window
					// handle.
					if (InvokeRequired)
					{
						CrossThreadEventCallback Callback = new CrossThreadEventCallback(mModelChangedHandlers);
						this.Invoke(Callback, new Object[]{this, new EventArgs()});
					}
					else
					{
						mModelChangedHandlers(this, new EventArgs());
					}
				}
			}
			
			// Let clash control know that the model has been changed (so we can remain consistent)
			if (this.mUnitsChangedHandlers != null)
			{
				if (this.IsHandleCreated)
				{
					if (this.InvokeRequired)
					{
						CrossThreadEventCallback Callback = new CrossThreadEventCallback(this.mUnitsChangedHandlers);
						this.Invoke(Callback, new Object[]{this, new EventArgs()});
					}
					else
					{
						this.mUnitsChangedHandlers(this, new EventArgs());
					}
				}
			}

			// The mode check runs after subscribers have seen the new model.
			CheckCurrentMode();
		}
		#endregion

		#region Model Load Failure
		protected void OnModelLoadFailed(ErrorStringHandler.Preset reason, string errorMessage)
		{
			string failMsg = ErrorStringHandler.GetPresetString(reason);
			if (ProductData.Initialised == true)
			{
				// The product name replaces the text in the preset message only after ProductData
				// is initialised, matching it without regard to case.
				failMsg = failMsg.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
			}
            if (!string.IsNullOrEmpty(errorMessage))
            {
                failMsg = failMsg + " : " + errorMessage;
            }
            ErrorHandler.Instance.ReportErrorMessageBoxNoLog(failMsg, null, ErrorHandler.ErrorLevel.Information);

            if (mModelLoadFailedHandlers != null)
			{
				mModelLoadFailedHandlers(this, new EventArgs());
			}
		}
		#endregion

		#region Drawing
		#region Draw Call-Back
		public View3DControl.DrawResult DrawCallback(View3DControl view3DControl)
		{

			// Draw the model using OpenGL

			if (mStruWalkerDocument != null)
			{
				if (mLiteMode && Render.HasImpl() && Render.LiteMode)
				{
					// MoreRequired is passed on at once, so the view calls back to finish the draw
					// before the overlay and the mDrawCompleteHandlers event run.
					if (mStruWalkerDocument.LiteDraw(view3DControl) == View3DControl.DrawResult.MoreRequired)
					{
						return View3DControl.DrawResult.MoreRequired;
					}
				}
				else if (mStruWalkerDocument.NewDraw(view3DControl) == View3DControl.DrawResult.MoreRequired)
				{
					return View3DControl.DrawResult.MoreRequired;
				}

				// The results of the active clash jobs, drawn unlit over the model.
				if (DisplayClashes)
				{
					Render.Impl.SetLightingEnabled(false);
					foreach (ClashJob job in mStruWalkerDocument.ClashJobs.Where(job => job.Active))
					{
						bool resultsSelected = job.Results.Any(result => result.Selected);
						foreach (ClashResult result in job.Results.Where(result => result.Visible))
						{
							result.Draw(view3DControl, result.Selected ? mSelectedClashImage : mClashImage, (float)mStruWalkerDocument.BackgroundBrightness, DisplayClashResultLabels, !ClashResultsAlwaysOnTop, resultsSelected);
						}
					}
					Render.Impl.SetLightingEnabled(true);
				}
			}

			//Draw date display for gantt sequence operations
			if ((this.mErectionSequenceAnimator is TALLENEX.Applications.StruWalker.Controls.GanttErectionSequenceAnimator) &&
				(this.mErectionSequenceAnimator.Enabled == true) && (!string.IsNullOrEmpty(this.mDateDisplayControl.DateString)))
			{
				// The bitmap is disposed after drawing, since the texture is made from it during
				// this call.
				using (Bitmap dateDisplayBitmap = new Bitmap(this.mDateDisplayControl.Width, this.mDateDisplayControl.Height))
				{
					this.mDateDisplayControl.DrawToBitmap(dateDisplayBitmap, new Rectangle(0, 0, dateDisplayBitmap.Width, dateDisplayBitmap.Height));
					Texture DispalyTexture = Render.Factory.CreateTexture(dateDisplayBitmap, true, false);

					// The overlay is placed at 5% of the viewport width and 90% of its height. In
					// an 800×600 view that is (40, 540).
					Render.Impl.DrawImage(DispalyTexture, new Vector3(0.05 * view3DControl.Camera.ViewportSize.X, 0.9 * view3DControl.Camera.ViewportSize.Y, 0.0));
				}
			}
            // mDrawCompleteHandlers is raised only once a finished draw has at least one model.
            if (this.mDrawCompleteHandlers != null && mStruWalkerDocument != null && mStruWalkerDocument.Models.Count > 0)
            {
                this.mDrawCompleteHandlers(this, System.EventArgs.Empty);
            }
            return View3DControl.DrawResult.Finished;
		}


		private View3DControl.DrawResult ScreenDrawCallback(View3DControl view3DControl)
		{ 
			mStruWalkerDocument.DrawLogo(view3DControl);

			//Draw date display for gantt sequence operations
			if ((this.mErectionSequenceAnimator is TALLENEX.Applications.StruWalker.Controls.GanttErectionSequenceAnimator) &&
				(this.mErectionSequenceAnimator.Enabled == true) && (!string.IsNullOrEmpty(this.mDateDisplayControl.DateString)))
			{
				using (Bitmap dateDisplayBitmap = new Bitmap(this.mDateDisplayControl.Width, this.mDateDisplayControl.Height))
				{
					this.mDateDisplayControl.DrawToBitmap(dateDisplayBitmap, new Rectangle(0, 0, dateDisplayBitmap.Width, dateDisplayBitmap.Height));
					Texture DispalyTexture = Render.Factory.CreateTexture(dateDisplayBitmap, true, false);

					Render.Impl.DrawImage(DispalyTexture, new Vector3(0.05 * view3DControl.Camera.ViewportSize.X, 0.9 * view3DControl.Camera.ViewportSize.Y, 0.0));
				}
			}
			return View3DControl.DrawResult.Finished;
		}
		#endregion
		#region Pick Draw and Result Callbacks

		public void PickDrawCallback()
		{
			if (this.mStruWalkerDocument != null)
				this.mStruWalkerDocument.PickDraw();
		}

		public void PickResultCallback(PickResultEventArgs eventArgs)
		{


			// Child 1 of the pick result holds the entity picks. When it is missing, the pick
			// missed the model, and the else branch at the bottom only clears the selection.
			if ((this.mStruWalkerDocument != null) && eventArgs.PickResult.Children.TryGetValue(1, out TALLENEX.Shared.Graphics3D.PickResult entityPickResult))
			{

				switch (eventArgs.PickType)
				{
					case View3DControl.PickType.Click:
						{
							// left selection

							// find copy of entities that were selected before, we need this later to determine if anything actually changed
							HashSet<Entity> previouslySelectedEntities = new HashSet<Entity>(this.GetSelectedEntities());

							// GetKeyState returns a negative value while a key is held down.
							// Holding either Ctrl key adds to the current selection instead of
							// replacing it.
							if (!(User32_DLL.GetKeyState(User32_DLL.VK_LCONTROL) < 0 || User32_DLL.GetKeyState(User32_DLL.VK_RCONTROL) < 0))
							{
								// if control not pressed then remove previous selection
								this.mStruWalkerDocument.DeselectAllEntities();
							}

							if (entityPickResult != null)
							{
								// Select the picked entities
								switch (this.CurrentSelectionMode)
								{
									case SelectionMode.Part:
										{
											// just using the entity nearest to the pick point
											foreach (Entity pickedEntity in this.mStruWalkerDocument.GetPickedEntities(entityPickResult))
											{
												pickedEntity.Selected = true;
											}
											break;
										}
									case SelectionMode.Assembly:
										{
											// using an assembly of the entity closest to pick point
											List<Assembly> closestAssemblies = new List<Assembly>();
											List<Entity> allEntitiesInAssembly = new List<Entity>();
											foreach (Entity pickedEntity in this.mStruWalkerDocument.GetPickedEntities(entityPickResult))
											{
												if (pickedEntity.ParentAssembly != null)
												{
													closestAssemblies.Add(pickedEntity.ParentAssembly);
												}
											}

											foreach (Assembly assembly in closestAssemblies)
											{
												allEntitiesInAssembly.AddRange(assembly.Entities);
											}

											foreach (Entity pickedEntity in allEntitiesInAssembly)
											{
												pickedEntity.Selected = true;
											}
											break;
										}
									case SelectionMode.TopAssembly:
										{
											// using the highest level assembly of the entity nearest to pick point
											List<Assembly> closestAssemblies = new List<Assembly>();
											List<Assembly> closestAssembliesOuter = new List<Assembly>();
											List<Entity> outerassemblyEntities = new List<Entity>();

											// get closest assemblies if they exist
											// if there is an assembly then add assembly to list otherwise add entity to the final entity list 
											// if it is the highest parent then no further action is required, the selected entities will be the closest assembly.
											foreach (Entity pickedEntity in this.mStruWalkerDocument.GetPickedEntities(entityPickResult))
											{
												if (pickedEntity.ParentAssembly != null)
												{
													closestAssemblies.Add(pickedEntity.ParentAssembly);
												}
												else
												{
													// A loose entity with no parent is selected on its
													// own, and EntityIteration appends the assembly
													// entities after it.
													outerassemblyEntities.Add(pickedEntity);
												}
											}
											// move through parent assemblies
											closestAssembliesOuter = AssemblyIteration(closestAssemblies, closestAssembliesOuter);

											// get entity list from each of these 
											outerassemblyEntities = EntityIteration(closestAssembliesOuter, outerassemblyEntities);

											// select entity list
											foreach (Entity pickedEntity in outerassemblyEntities)
											{
												pickedEntity.Selected = true;
											}
											break;
										}
								}
							}

							if (!previouslySelectedEntities.SetEquals(this.GetSelectedEntities()))
							{
								// fire selection changed event if selection list has changed
								this.OnSelectionChanged();
							}

							break;
						}
					case View3DControl.PickType.PassThrough1:
						{
							// window selection passes

							if (entityPickResult != null)
							{
								// The window pick arrives as several passes. The contained-window
								// pass seeds the buffer, and each later pass removes its entities
								// from it. Only on the Last pass is the buffer applied to the
								// selection, so passes must arrive in that order.
								if (eventArgs.Pass == (int)SelectionPass.ContainedWindow)
								{
									// The buffer is reset on the contained pass, so entities from
									// an earlier drag cannot carry into this one.
									this.mWindowSelectEntityBuffer.Clear();
									this.mWindowSelectEntityBuffer.UnionWith(this.mStruWalkerDocument.GetPickedEntities(entityPickResult));
								}
								else
								{
									this.mWindowSelectEntityBuffer.ExceptWith(this.mStruWalkerDocument.GetPickedEntities(entityPickResult));
								}
							}

							// window selection last pass
							if (((SelectionPass)eventArgs.Pass) == SelectionPass.Last)
							{
								// find copy of entities that were selected before, we need this later to determine if anything actually changed
								HashSet<Entity> previouslySelectedEntities = new HashSet<Entity>(this.GetSelectedEntities());

								if (!(User32_DLL.GetKeyState(User32_DLL.VK_LCONTROL) < 0 || User32_DLL.GetKeyState(User32_DLL.VK_RCONTROL) < 0))
								{
									// if control not pressed then remove previous selection
									this.mStruWalkerDocument.DeselectAllEntities();
								}

								// Select the entities in the buffer
								switch (this.CurrentSelectionMode)
								{
									case SelectionMode.Part:
										{
											// just using the entity nearest to the pick point
											foreach (Entity windowEntity in this.mWindowSelectEntityBuffer)
											{
												windowEntity.Selected = true;
											}
											break;
										}
									case SelectionMode.Assembly:
										{
											// using an assembly of the entity closest to pick point
											List<Assembly> closestAssemblies = new List<Assembly>();
											List<Entity> allEntitiesInAssembly = new List<Entity>();

											// get closest assembly to each item 	
											foreach (Entity windowEntity in this.mWindowSelectEntityBuffer)
											{
												if (windowEntity.ParentAssembly != null)
												{
													closestAssemblies.Add(windowEntity.ParentAssembly);
												}
											}

											// find all entities underneath the closest assembly
											foreach (Assembly assembly in closestAssemblies)
											{
												allEntitiesInAssembly.AddRange(assembly.Entities);
											}

											// select all the entities found
											foreach (Entity windowEntity in allEntitiesInAssembly)
											{
												windowEntity.Selected = true;
											}

											break;
										}
									case SelectionMode.TopAssembly:
										{
											// using the highest level assembly of the entity nearest to pick point
											List<Assembly> closestAssemblies = new List<Assembly>();
											List<Assembly> closestAssembliesOuter = new List<Assembly>();
											List<Entity> outerassemblyEntities = new List<Entity>();

											// get closest assemblies if they exist
											// if there is an assembly then add assembly to list otherwise add entity to the final entity list 
											// if it is the highest parent then no further action is required, the selected entities will be the closest assembly.
											foreach (Entity windowEntity in this.mWindowSelectEntityBuffer)
											{
												if (windowEntity.ParentAssembly != null)
												{
													closestAssemblies.Add(windowEntity.ParentAssembly);
												}
												else
												{
													outerassemblyEntities.Add(windowEntity);
												}
											}

											// move through parent assemblies
											closestAssembliesOuter = AssemblyIteration(closestAssemblies, closestAssembliesOuter);

											// get entity list from each of these 
											outerassemblyEntities = EntityIteration(closestAssembliesOuter, outerassemblyEntities);

											// select entity list
											foreach (Entity windowEntity in outerassemblyEntities)
											{
												windowEntity.Selected = true;
											}
											break;
										}
								}

								if (!previouslySelectedEntities.SetEquals(this.GetSelectedEntities()))
								{
									// fire selection changed event if selection list has changed
									this.OnSelectionChanged();
								}
							}
							break;
						}
					case View3DControl.PickType.DoubleClick:
						{
							// detect a clash
							bool clash = false;
							if (this.DisplayClashes && this.DisplayClashResultLabels)
							{
								Point cursorCoordinates = base.PointToClient(System.Windows.Forms.Control.MousePosition);
								IEnumerable<ClashResult> activeSet = from job in this.StruWalkerDocument.ClashJobs
																	 where job.Active == true
																	 from activeJob in job.Results
																	 select activeJob;

								// find any clash results with notes (the rest aren't close enough to the camera to worry about clashing with label)
                                foreach (ClashResult clashResult in activeSet.Where(result => result.Visible == true && result.Notes != string.Empty))
								{
									Rectangle clashResultRect = clashResult.GetClashResultTextRectangle(this.View3DControl);
									if (clashResultRect.Contains(cursorCoordinates))
									{
										clash = true;
										break;
									}
								}
							}

							if (clash)
							{
								// the cursor is over a clash label, don't do anything
							}
							else
							{
								// find copy of entities that were selected before, we need this later to determine if anything actually changed
								HashSet<Entity> previouslySelectedEntities = new HashSet<Entity>(this.GetSelectedEntities());

								if (!(User32_DLL.GetKeyState(User32_DLL.VK_LCONTROL) < 0 || User32_DLL.GetKeyState(User32_DLL.VK_RCONTROL) < 0))
								{
									// if control not pressed then remove previous selection
									this.mStruWalkerDocument.DeselectAllEntities();
								}

								// Toggle the select state of the entity (the one nearest the camera at the pick location)
								if (entityPickResult != null && mStruWalkerDocument.GetPickedEntity(entityPickResult, out TALLENEX.Shared.Geometry.Vector3 pickLocation, out Entity pickEntity))
								{
									switch (this.CurrentSelectionMode)
									{
										case SelectionMode.Part:
											{
												// just using the entity nearest to the pick point
												pickEntity.Selected = !pickEntity.Selected;
												break;
											}
										case SelectionMode.Assembly:
											{
												// using an assembly of the entity closest to pick point
												List<Assembly> closestAssemblies = new List<Assembly>();
												List<Entity> allEntitiesInAssembly = new List<Entity>();

												// get closest assemblies if they exist
												// if there is an assembly then add assembly and all the entities within that assembly to the final entity list 
												if (pickEntity.ParentAssembly != null)
												{
													closestAssemblies.Add(pickEntity.ParentAssembly);
												}

												// populate final entity list from each assembly 
												foreach (Assembly assembly in closestAssemblies)
												{
													allEntitiesInAssembly.AddRange(assembly.Entities);
												}

												// toggle final entity list selection states 
												foreach (Entity finalEntity in allEntitiesInAssembly)
												{
													finalEntity.Selected = !finalEntity.Selected;
												}

												break;
											}
										case SelectionMode.TopAssembly:
											{
												// using the highest level assembly of the entity nearest to pick point
												List<Assembly> closestAssemblies = new List<Assembly>();
												List<Assembly> outerAssemblies = new List<Assembly>();
												List<Entity> outerassemblyEntities = new List<Entity>();

												// gather assemblies if they exist 
												if (pickEntity.ParentAssembly != null)
												{
													closestAssemblies.Add(pickEntity.ParentAssembly);
												}
												else
												{
													outerassemblyEntities.Add(pickEntity);
												}
												// if this list ends up empty then the closest assemblies is then the final entity list
												if (closestAssemblies.Count != 0)
												{
													// move through parent assemblies 
													outerAssemblies = AssemblyIteration(closestAssemblies, outerAssemblies);

													// get entity list from each of these 
													outerassemblyEntities = EntityIteration(outerAssemblies, outerassemblyEntities);
												}

												// select entity list
												foreach (Entity finalEntity in outerassemblyEntities)
												{
													finalEntity.Selected = !finalEntity.Selected;
												}
												break;
											}
									}
								}

								if (!previouslySelectedEntities.SetEquals(this.GetSelectedEntities()))
								{
									// fire selection changed event if selection list has changed
									this.OnSelectionChanged();
								}
							}

							break;
						}
					case View3DControl.PickType.MouseHover2:
						{
							// detect if we need to do anything (this should always be true, but just in case)
							bool clash = false;
							if (this.DisplayClashes)
							{
								Point cursorCoordinates = base.PointToClient(System.Windows.Forms.Control.MousePosition);
								IEnumerable<ClashResult> activeSet = from job in this.StruWalkerDocument.ClashJobs
																	 where job.Active == true
																	 from activeJob in job.Results
																	 select activeJob;

								// find any clash results (not bothering to check notes in this case as we would like to ignore invisible notes too)
								foreach (ClashResult clashResult in activeSet.Where(result => result.Visible == true))
								{
									Rectangle clashResultRect = clashResult.GetClashResultRectangle(this.View3DControl);
									if (clashResultRect.Contains(cursorCoordinates))
									{
										clash = true;
										break;
									}

									Rectangle clashTextRect = clashResult.GetClashResultTextRectangle(this.View3DControl);
									if (clashTextRect.Contains(cursorCoordinates))
									{
										clash = true;
										break;
									}
								}
							}

							// The hover returns early when the entity is already selected, so
							// repeated hovers over one entity do not deselect and reselect it or
							// raise repeated change events.
							if (clash || entityPickResult == null || mStruWalkerDocument.GetPickedEntity(entityPickResult, out Vector3 pickLocation, out Entity pickEntity) == false || pickEntity.Selected == true)
							{
								// either we're clashing, the entity picked is null, no entity was found at all, or it is already selected
								break;
							}

							// Deselect all first, then select the entity underneath the mouse cursor
							this.mStruWalkerDocument.DeselectAllEntities();

							switch (this.CurrentSelectionMode)
							{
								case SelectionMode.Part:
									{
										// just using the entity nearest to the pick point
										pickEntity.Selected = true;
										break;
									}
								case SelectionMode.Assembly:
									{
										// using an assembly of the entity closest to pick point
										List<Assembly> closestAssemblies = new List<Assembly>();
										List<Entity> allEntitiesInAssembly = new List<Entity>();

										// get closest assemblies if they exist
										// if there is an assembly then add assembly and all the entities within that assembly to the final entity list 
										if (pickEntity.ParentAssembly != null)
										{
											closestAssemblies.Add(pickEntity.ParentAssembly);
										}

										// populate final entity list from each assembly 
										foreach (Assembly assembly in closestAssemblies)
										{
											allEntitiesInAssembly.AddRange(assembly.Entities);
										}

										// select final entity list 
										foreach (Entity finalEntity in allEntitiesInAssembly)
										{
											finalEntity.Selected = true;
										}

										break;
									}
								case SelectionMode.TopAssembly:
									{
										// using the highest level assembly of the entity nearest to pick point
										List<Assembly> closestAssemblies = new List<Assembly>();
										List<Assembly> outerAssemblies = new List<Assembly>();
										List<Entity> outerassemblyEntities = new List<Entity>();

										// gather assemblies if they exist 
										if (pickEntity.ParentAssembly != null)
										{
											closestAssemblies.Add(pickEntity.ParentAssembly);
										}
										else
										{
											outerassemblyEntities.Add(pickEntity);
										}
										// if this list ends up empty then the closest assemblies is then the final entity list
										if (closestAssemblies.Count != 0)
										{
											// move through parent assemblies 
											outerAssemblies = AssemblyIteration(closestAssemblies, outerAssemblies);

											// get entity list from each of these 
											outerassemblyEntities = EntityIteration(outerAssemblies, outerassemblyEntities);
										}

										// select entity list
										foreach (Entity finalEntity in outerassemblyEntities)
										{
											finalEntity.Selected = true;
										}
										break;
									}
							}

							// The event is raised without comparing with the previous selection,
							// since reaching this line means an unselected entity has just become
							// selected.
							this.OnSelectionChanged();

							break;
						}
					case View3DControl.PickType.MouseHover3: //cam location pick
						{
							if (entityPickResult == null || mStruWalkerDocument.GetPickedEntity(entityPickResult, out Vector3 pickLocation, out Entity pickEntity) == false)
							{
								break;
							}

							// we found what we need to create the default camera position
							eventArgs.PickLocation = pickLocation;
							break;
						}
					case View3DControl.PickType.RightClick:
						{
							// with enquire on, the entity's tooltip is shown at the picked point
							if (this.EnquireEnabled && entityPickResult != null && mStruWalkerDocument.GetPickedEntity(entityPickResult, out Vector3 pickLocation, out Entity pickEntity))
							{
								this.DisplayToolTip(pickLocation, pickEntity);
							}
							break;
						}
				}
			}
			else
			{
				//when clicking on the header
				if (this.mStruWalkerDocument != null)
				{
					if (eventArgs.PickType == View3DControl.PickType.DoubleClick ||
						eventArgs.PickType == View3DControl.PickType.PassThrough1 ||
						eventArgs.PickType == View3DControl.PickType.Click)
					{
						if (!(User32_DLL.GetKeyState(User32_DLL.VK_LCONTROL) < 0 || User32_DLL.GetKeyState(User32_DLL.VK_RCONTROL) < 0))
						{
							// if control not pressed then remove previous selection
							this.mStruWalkerDocument.DeselectAllEntities();
							this.OnSelectionChanged();
						}
					}
				}
			}
		}
		/// <summary>
		/// This walks up from each assembly to its root and collects the roots into
		/// listOfTopAssemblies, which is also returned. Shared roots are added once for every path
		/// that reaches them, so the result can hold duplicates. Selecting the same entity twice is
		/// harmless, but toggling it twice is not.
		/// </summary>
		public List<Assembly> AssemblyIteration(List<Assembly> listOfAssemblies, List<Assembly> listOfTopAssemblies)
		{
			List<Assembly> deeperAssemblies = new List<Assembly>();
			foreach (Assembly assembly in listOfAssemblies)
			{
				if (assembly.ParentAssembly != null)
				{
					deeperAssemblies.Add(assembly.ParentAssembly);
				}
				else
				{
					listOfTopAssemblies.Add(assembly);
				}
			}
			if (deeperAssemblies.Count != 0)
			{ 
				AssemblyIteration(deeperAssemblies, listOfTopAssemblies);
			}
			return listOfTopAssemblies;
		}

		// return just the list assemblies, child assemblies can be accessed via Assembly caller.
		public List<Assembly> AssemblyIteration(List<Assembly> listOfAssemblies)
		{
			List<Assembly> deeperAssemblies = new List<Assembly>();
			foreach (Assembly assembly in listOfAssemblies)
			{
				if (assembly.ParentAssembly != null)
				{
					deeperAssemblies.Add(assembly.ParentAssembly);
				}
			}
			if (deeperAssemblies.Count != 0)
			{
				AssemblyIteration(deeperAssemblies);
			}
			listOfAssemblies.AddRange(deeperAssemblies);
			return listOfAssemblies;

		}

		/// <summary>
		/// This collects the entities of each assembly and of all child assemblies, level by level,
		/// appending to listOfFinalEntities and returning that same list. An empty input returns
		/// the list unchanged.
		/// </summary>
		public List<Entity> EntityIteration(List<Assembly> listOfAssemblies, List<Entity> listOfFinalEntities)
		{
			List<Assembly> nextStepAssemblies = new List<Assembly>();
			foreach (Assembly assembly in listOfAssemblies)
			{
				listOfFinalEntities.AddRange(assembly.Entities);
				nextStepAssemblies.AddRange(assembly.GetChildAssemblies(true));
			}
			if (nextStepAssemblies.Count != 0)
			{
				EntityIteration(nextStepAssemblies, listOfFinalEntities);
			}
			return listOfFinalEntities;
		}
		#endregion
		#endregion

		#region Selection Changed Event
		public void OnSelectionChanged()
		{
			// The view is repainted so the new highlight shows even when no handler is attached.
			mView3DControl.Invalidate();
			if (this.mSelectionChangedHandlers != null)
			{
				this.mSelectionChangedHandlers(this, new EventArgs());
			}
		}
		#endregion

		public string GetStringFromAttributeValue(object value)
		{
			string stringValue;
			// IUnit values are formatted with this control as the units provider, so they follow
			// the user's unit settings. A null value reaches the default branch.
			if (value is IUnit)
			{
				// respect user units
				stringValue = ((IUnit)value).ToString(this);
			}
			else if (value is Enum)
			{
				// localise enum strings 
				stringValue = SystemStringHandler.GetLocalisedEnumValue(value);
			}
			else if (value is bool)
			{
				// localise boolean strings 
				if ((bool)value) stringValue = StruCadSystemStrings.YesCaption;
				else stringValue = StruCadSystemStrings.NoCaption;
			}
			else
			{
				// default
				stringValue = value.ToString();
			}

			return stringValue;
		}

		#region Hole Information

		/// <summary>
		/// This reads the hole at a picked point on an entity and returns a title and an HTML
		/// fragment of &lt;b&gt;caption&lt;/b&gt;: value&lt;br/&gt; lines. Lengths are formatted in
		/// this control's units.
		/// </summary>
		private bool GetHoleInformation(Vector3 position, Entity entity, out string holeTitle, out string holeInfo)
		{
			// Get world coordinates
			Matrix4 entityWorldTransform = entity.ParentModel.ModelTransform * entity.EntityTransform;
			Matrix4 inverseEntityWorldTransform;
			if (entityWorldTransform.GetInverse(out inverseEntityWorldTransform))
			{
				position = inverseEntityWorldTransform * position;

				// Get the corresponding face 
				BrepSolid brepSolid = (entity.Body.SourceSolid as BrepSolid);
				if (entity.Body.SourceSolid is BrepSolid)
				{
					brepSolid = (BrepSolid)entity.Body.SourceSolid;
				}
				else if (entity.Body.SourceSolid is CompressedBrepSolid)
				{
					CompressedBrepSolid compressedSolid = (CompressedBrepSolid)entity.Body.SourceSolid;
					// A compressed solid is expanded using the document file version, so it is
					// decoded with the format it was saved in.
					brepSolid = compressedSolid.ExtractBrepSolid(entity.ParentModel.ParentDocument.DocumentFileVersion);
				}

				if (brepSolid != null)
				{
					// The 0.5 passed here is the search distance FindFace uses around the point. A
					// pick slightly off the surface can still find a face.
					TALLENEX.Shared.Geometry.SolidModel.Face possibleHoleFace = brepSolid.FindFace(position, 0.5);
					if(possibleHoleFace != null)
					{
						// ignore faces with no hole-like features
						List<TALLENEX.Shared.Geometry.SolidModel.Loop> holeLoops = new List<Loop>();
						foreach(TALLENEX.Shared.Geometry.SolidModel.Loop loop in possibleHoleFace.LoopList)
						{
							foreach(TALLENEX.Shared.Geometry.SolidModel.Coedge coedge in loop.CoedgeList)
							{
								// The loops of the picked face are walked through their partner
								// coedges, so the hole is read from the faces that border this one
								// and not from the picked face alone.
								Coedge partnerCoedge = coedge.PartnerCoedge;
								Loop partnerLoop = partnerCoedge.ParentLoop;
								Double partnerLoopArea = partnerLoop.GetArea();
								// A negative area marks a partner loop wound the other way from an
								// outer boundary, which is how an inner hole loop shows up on the
								// neighbouring face. Only such loops are kept as hole candidates.
								if (partnerLoopArea < 0.0)
								{
									holeLoops.Add(partnerLoop);
								}
							}
						}

						if (holeLoops.Count > 0)
						{ 
							// get the associated surface 
							Cone surface = possibleHoleFace.Surface as Cone;
							if (surface != null)
							{
								// if the cone angle is very close to 45 degrees then this is a countersunk hole
								if (MathHelper.ToleranceEqual(surface.Angle, -45.0, 1.0))
								{
									holeTitle = StruCadSystemStrings.CountersunkHoleCaption;
									holeInfo = string.Empty;
									Length boreRadius = 2.0 * surface.Radius;
									holeInfo += string.Format("<b>{0}</b>: {1}<br/>", StruCadSystemStrings.DiameterCaption, boreRadius.ToString(this));
									return true;
								}
								else if (MathHelper.ToleranceEqual(surface.Angle, -90.0, 1.0) && possibleHoleFace.LoopList.Count == 2)
								{
									// if the cone angle is close to 90 degrees then this is a cylinder
									// check to see if there are one or two loops, if there are two loops then
									// we probably have a countersunk hole.
									if (holeLoops.Count == 1)
									{
										holeTitle = StruCadSystemStrings.CountersunkHoleCaption;
									}
									else
									{
										holeTitle = StruCadSystemStrings.RoundHoleCaption;
									} 
									holeInfo = string.Empty;
									// Surface.Radius is a radius, so it is doubled to report a
									// diameter; a cylinder of radius 9 is shown as diameter 18.
									Length boreRadius = 2.0 * surface.Radius;
									holeInfo += string.Format("<b>{0}</b>: {1}<br/>", StruCadSystemStrings.DiameterCaption, boreRadius.ToString(this));
									return true;
								}
							}

							// Only the first candidate loop is read as a slot or square outline.
							// Reaching here means the face surface is not a Cone, or its angle
							// matched neither the countersunk nor the cylinder test.
							TALLENEX.Shared.Geometry.SolidModel.Loop partnerLoop = holeLoops[0];
							if (partnerLoop.CoedgeList.Count == 4)
							{
								// A loop with four coedges, two of them arcs, is read as a slot:
								// two semicircular ends joined by two straight sides.
								if (partnerLoop.CoedgeList.Count(x => x.Edge.Curve is TALLENEX.Shared.Geometry.SolidModel.Arc) == 2)
								{
									Length diameter = 0.0;
									Length width = 0.0;
									foreach (Coedge se in partnerLoop.CoedgeList)
									{
										if (se.Edge.Curve is TALLENEX.Shared.Geometry.SolidModel.Arc)
										{
											TALLENEX.Shared.Geometry.SolidModel.Arc arc = (se.Edge.Curve as TALLENEX.Shared.Geometry.SolidModel.Arc);
											// Both arcs are expected to share one radius, so the
											// last arc seen sets the diameter. The last straight
											// coedge seen sets the width.
											diameter = 2.0 * arc.Radius;
										}
										else
										{
											Vector3 diff = se.Edge.EndVertex.Position - se.Edge.StartVertex.Position;
											width = diff.Length();
										}
									}
									holeTitle = StruCadSystemStrings.SlotHoleCaption;
									holeInfo = string.Empty;
									// The overall length is the straight run plus one diameter,
									// because the two half-circle ends add one radius each. With
									// straight sides of 20 and arcs of radius 9, the length is 20
									// + 18 = 38.
									Length totalLength = width + diameter;
									holeInfo += string.Format("<b>{0}</b>: {1}<br/>", StruCadSystemStrings.DiameterCaption, diameter.ToString(this));
									holeInfo += string.Format("<b>{0}</b>: {1}<br/>", StruCadSystemStrings.OverallLengthCaption, totalLength.ToString(this));
									return true;
								}
								else
								{
									// we need to know if it's a square hole or a square slot
									Length minEdgeLength = double.PositiveInfinity;
									Length maxEdgeLength = double.NegativeInfinity;

									foreach (Coedge se in partnerLoop.CoedgeList)
									{
										// The length is the straight distance from start to end
										// vertex, which is exact only because none of these four
										// coedges is an arc.
										double edgeLength = (se.Edge.EndVertex.Position - se.Edge.StartVertex.Position).Length();
										minEdgeLength = Math.Min(edgeLength, minEdgeLength);
										maxEdgeLength = Math.Max(edgeLength, maxEdgeLength);
									}

									// squared
									if (MathHelper.ToleranceEqual(minEdgeLength, maxEdgeLength, 0.001))
									{
										holeTitle = StruCadSystemStrings.SquareHoleCaption; holeInfo = string.Empty;
										holeInfo += string.Format("<b>{0}</b>: {1}<br/>", StruCadSystemStrings.WidthCaption, minEdgeLength.ToString(this));

										return true;
									}
									else
									{
										// slotted square
										holeTitle = StruCadSystemStrings.SquareSlotHoleCaption;
										holeInfo = string.Empty;
										holeInfo += string.Format("<b>{0}</b>: {1}<br/>", StruCadSystemStrings.WidthCaption, minEdgeLength.ToString(this));
										holeInfo += string.Format("<b>{0}</b>: {1}<br/>", StruCadSystemStrings.OverallLengthCaption, maxEdgeLength.ToString(this));
										return true;
									}
								}
							}
						}
					}
				}
			}
			// Every path that does not identify a hole ends here, so callers must check the return
			// value before using the strings.
			holeTitle = null;
			holeInfo = null;
			return false;
		}
		#endregion
	}
}
