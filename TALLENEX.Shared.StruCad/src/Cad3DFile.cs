/*
 * Reads and writes a binary model file built from length-framed records. A leading int holds the
 * count of used int slots, followed by two copies of a fixed-size model header and then one record
 * per entity, each framed by its slot count before and after. ReadFile and WriteFile drive the
 * whole flow: they open or create the stream, move both headers, then decode each record into an
 * Entity subclass through ReadEntity or encode one through WriteEntity. Header properties and
 * InitializeHeader only edit two in-memory header images, which reach disk through WriteHeader, so
 * they must be set before WriteFile. Every conversion shares the same scratch arrays and one
 * entity buffer, so an instance works on one file at a time and its calls must not overlap.
 * UpdateModelHash separately patches the identifier inside an existing file on disk.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;

using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.ModelManagerContainers;

namespace TALLENEX.Shared.StruCad
{
	/// <summary>
	/// Keeps one stream and both header images between calls. ReadFile fills the images from disk;
	/// a caller writing a new file fills them with InitializeHeader and the setters first.
	/// </summary>
	public class Cad3DFile
	{
		#region Constants for read and write
		// Constants for file access.
		static readonly int RecordSize = 256;
		/// <summary>
		/// Slots in each header block. WriteHeader always writes this many, while ReadHeader
		/// accepts any declared length from 0 up to it. RecordSize above is the padding unit, in
		/// slots, used by ZeroPadding.
		/// </summary>
		static readonly int HeaderLength = 6000;
		/// <summary>
		/// Number of int slots one double occupies, used to step through arrays of doubles; for
		/// example the second load row starts at MemberAloadsPos + 2 * LoadsSize.
		/// </summary>
		static readonly int DoubleSize = 2;

		// Constants defining the sizes of fixed length fields in entity structures.
		public static readonly int FirstHeader = 1;
		/// <summary>
		/// FirstHeader and SecondHeader select which header image ReadHeader and WriteHeader use.
		/// They also act as record numbers 1 and 2, which is why entities start at FirstEntityPos
		/// 3.
		/// </summary>
		public static readonly int SecondHeader = 2;
		/// <summary>
		/// The model identifier is stored as exactly this many bytes, padded with spaces.
		/// </summary>
		public static readonly int ModelIdentifierSize = 12;
		public static readonly int FirstEntityPos = 3;
		/// <summary>
		/// Written for false in the member user-attribute and loads flags. ReadEntity treats any
		/// value not above zero as false there, so both -1 and 0 read back as false.
		/// </summary>
		static readonly int FalseEqualsMinusOne = -1;
		/// <summary>
		/// TrueEqualsOne and the Default values below are what InitializeHeader places into a fresh
		/// header.
		/// </summary>
		static readonly int TrueEqualsOne = 1;
		static readonly int ExtentsSize = 4;
		static readonly int DefaultGridColour = 4;
		static readonly double DefaultGridSpacing = 1000.0;
		static readonly int DefaultPortNumber = 1;
		static readonly int DefaultMemberGraphics = 2;
		static readonly int DefaultLayer = 1;
		static readonly int DefaultColour = -4;
		static readonly int DefaultStyle = -1;
		static readonly int DefaultThickness = -1;
		static readonly int DefaultWireAndSolid = 2;
		/// <summary>
		/// Byte widths of the dimension name strings and the dimension colour string in the header.
		/// Shorter values are padded with spaces to these widths.
		/// </summary>
		static readonly int SizeDimensionStrings = 52;
		static readonly int SizeDimensionColour = 12;

		// These constants refer to the integer offsets of fields in the model header.
		static readonly int ViewExtentsPos = 2;
		/// <summary>
		/// Header offsets counted in int slots from the start of a header image, ViewExtentsPos
		/// above included. The list is not in header order, and gaps between neighbouring offsets
		/// reserve room for multi-slot values such as doubles and the per-viewport arrays.
		/// </summary>
		static readonly int ViewOutPos = 42;
		static readonly int DimensionLayerPos = 73;
		static readonly int DimensionBlockPos = 86;
		static readonly int LabelBoxPos = 99;
		static readonly int LabelBlockPos = 112;
		static readonly int DimensionExtLayerPos = 125;
		static readonly int DimensionTextLayerPos = 138;
		static readonly int LabelLayerPos = 151;
		static readonly int CurrentLayerPos = 873;
		static readonly int CurrentColourPos = 874;
		static readonly int CurrentStylePos = 875;
		static readonly int SinglePortPos = 876;
		static readonly int CurrentViewportNumberPos = 877;
		static readonly int DoAllSectPos = 887;
		static readonly int RecoveredFromModelPos = 889;
		static readonly int ModelIdentifierPos = 890;
		static readonly int IssueModelFlagPos = 893;
		static readonly int ViewRightPos = 3018;
		static readonly int ViewUpPos = 3048;
		static readonly int UcsIconOnOffPos = 3079;
		static readonly int UcsIconLocationPos = 3080;
		static readonly int CurrentLineThickness = 3081;
		/// <summary>
		/// CadVersion reads a double at CadVersionPos, so that field spans slots 3084 and 3085.
		/// </summary>
		static readonly int MaxCadPtrPos = 3083;
		static readonly int CadVersionPos = 3084;
		static readonly int Max2dAssPos = 4596;
		static readonly int Max3dAssPos = 4597;
		static readonly int ViewportWireAndSolidPos = 4648;
		static readonly int GridSpacingPos = 4664;
		static readonly int GridStatePos = 4670;
		static readonly int GridColourPos = 4671;
		static readonly int MemberGraphicsPos = 4672;
		static readonly int ConstructionDstPos = 4678;
		static readonly int ConstructionTypPos = 4680;
		static readonly int HeaderTextFontPos = 4683;
		static readonly int HeaderTextAspectPos = 4684;
		static readonly int HeaderTextSpacePos = 4686;
		static readonly int HeaderTextShearPos = 4688;
		static readonly int HeaderTextHeightPos = 4690;
		static readonly int HeaderTextAnglePos = 4692;
		static readonly int GridLabelSizePos = 4864;
		static readonly int ViewTargetPos = 4930;
		static readonly int DrawingScalePos = 5014;
		static readonly int DimensionColourPos = 5022;
		static readonly int DimensionAutoPos = 5025;
		static readonly int DimensionLtdimPos = 5026;
		static readonly int DimensionLtextPos = 5027;
		static readonly int DimensionTszPos = 5032;
		static readonly int DimensionAszPos = 5034;
		static readonly int DimensionAspPos = 5036;
		static readonly int DimensionCenPos = 5038;
		static readonly int DimensionExoPos = 5040;
		static readonly int DimensionExePos = 5042;
		static readonly int DimensionTxtPos = 5044;
		static readonly int DimensionTvpPos = 5046;
		static readonly int DimensionScalePos = 5048;
		static readonly int DimensionLfacPos = 5050;
		static readonly int DimensionLrndPos = 5052;
		static readonly int LabelTxtPos = 5060;
		static readonly int LabelAszPos = 5062;
		static readonly int LabelClrPos = 5064;
		static readonly int SnapModePos = 5336;
		static readonly int GlobalSnapsPos = 5337;
		static readonly int ImposeSnapPos = 5349;
		static readonly int SolidSnapPos = 5352;
		static readonly int CadModeLoadJointWirePos = 5332;
		static readonly int CadModeLoadJointViewPos = 5333;
		static readonly int CadModeLoadJointFitPos = 5334;
		static readonly int CadModeLoadJointSolidPos = 5632;
		static readonly int CadModeAutoModJointPos = 5634;
		static readonly int CadModeAutoEndTypePos = 5637;
		static readonly int CadModeUpdateSolidPos = 4866;
		static readonly int CadModeAutoMarkingPos = 4900;
		static readonly int CadModeProfilePos = 4910;
		static readonly int CadModePutlibConfirmPos = 5633;
		static readonly int CadModeModMacMenuPos = 5635;
		static readonly int CadModeLoadJointAutoFitPos = 5638;
		static readonly int CadModeBackupFreqPos = 5641;
		static readonly int CadModeAutoUpdatePos = 5644;
		static readonly int CadModeNewViewFitPos = 5645;

		// These constants define the offsets of fields that are common to records of different type.
		static readonly int EntityTypePos = 0;
		/// <summary>
		/// Common fields fill slots 0 to 23 of every entity record, starting with the type code at
		/// slot 0. Six slots are reserved for each of the start and end positions, and every
		/// type-specific offset below begins at 24.
		/// </summary>
		static readonly int EntityDeletedPos = 1;
		static readonly int EntityLayerPos = 2;
		static readonly int EntityColourPos = 3;
		static readonly int EntityStylePos = 4;
		static readonly int EntityThickPos = 5;
		static readonly int EntityBlock2dPos = 6;
		static readonly int EntityStartPos = 8;
		static readonly int EntityEndPos = 14;
		static readonly int EntityAttribPos = 20;
		static readonly int EntityViewPos = 21;
		static readonly int EntityUniqueidPos = 22;

		// These constants define the offsets of the fields in a member entity.
		static readonly int MemberNumberPos = 24;
		/// <summary>
		/// Member offsets. The doubles at MemberAnglePos, MemberOffsetxPos and MemberOffsetyPos
		/// take two slots each, and the two global offset vectors take six each. The load table
		/// runs from MemberAloadsPos up to the user value indices at MemberUservaliPos.
		/// </summary>
		static readonly int MemberCadptrPos = 25;
		static readonly int MemberUserattPos = 26;
		static readonly int MemberLoadsPos = 27;
		static readonly int MemberNotesPos = 28;
		static readonly int MemberAnglePos = 30;
		static readonly int MemberGroup2dPos = 32;
		static readonly int MemberGroup3dPos = 33;
		/// <summary>
		/// Display mode is stored as a 16-bit value in the first SizeOfShort bytes of this slot.
		/// </summary>
		static readonly int MemberDisplayModePos = 34;
		static readonly int MemberStocksizePos = 39;
		static readonly int MemberMarkcatPos = 40;
		static readonly int MemberEndtypeaPos = 41;
		static readonly int MemberEndtypebPos = 42;
		static readonly int MemberGradePos = 43;
		static readonly int MemberOffsetxPos = 44;
		static readonly int MemberOffsetyPos = 46;
		static readonly int MemberTosPos = 48;
		static readonly int MemberSidePos = 49;
		static readonly int MemberOffsetaPos = 50;
		static readonly int MemberOffsetbPos = 56;
		static readonly int MemberDummyPos = 62;
		static readonly int MemberCompidPos = 63;
		static readonly int MemberConnectaPos = 64;
		static readonly int MemberConnectbPos = 65;
		static readonly int MemberAloadsPos = 66;
		static readonly int MemberUservaliPos = 114;
		/// <summary>
		/// Number of load rows stored per member; each row holds Constants.ModelManager.LoadsSize
		/// doubles.
		/// </summary>
		static readonly int MemberNumLoads = 2;
		/// <summary>
		/// Fixed record length of a member in slots. It equals SizeCurve, so curve points begin
		/// right after the member fields.
		/// </summary>
		static readonly int SizeMember = 164;

		// These constants define the offsets of the fields in a grid entity.
		static readonly int GridNamePos = 24;
		/// <summary>
		/// Grid names are GridNameSize bytes starting at slot 24, and SizeGrid leaves slots 24 to
		/// 26 for them.
		/// </summary>
		static readonly int GridNameSize = 12;
		static readonly int SizeGrid = 27;

		// These constants define the offsets of the fields in a text entity.
		static readonly int TextStartPos = 24;
		/// <summary>
		/// Text bytes begin at TextContentPos, which equals SizeText, so a text record grows with
		/// the length of its content.
		/// </summary>
		static readonly int TextEndPos = 30;
		static readonly int TextStylePos = 36;
		static readonly int TextAlignmentPos = 37;
		static readonly int TextSizePos = 39;
		static readonly int TextFontPos = 40;
		static readonly int TextCodePagePos = 42;
		static readonly int TextFamilyPos = 43;
		static readonly int TextLengthPos = 44;
		static readonly int TextContentPos = 45;
		static readonly int SizeText = 45;

		// Constants for a line entity. 
		static readonly int SizeLine = 24;

		// The arc stuff.
		static readonly int ArcCentrePos = 24;
		/// <summary>
		/// The radius and the two angles are doubles of two slots each, following a centre that
		/// occupies slots 24 to 29.
		/// </summary>
		static readonly int ArcRadiusPos = 30;
		static readonly int ArcStartAnglePos = 32;
		static readonly int ArcEndAnglePos = 34;
		static readonly int ArcNumvecPos = 36;
		static readonly int SizeArc = 37;

		// These constants define the offsets of the fields in a fill entity.
		static readonly int FillVert3Pos = 24;
		static readonly int FillVert4Pos = 30;
		static readonly int SizeFill = 36;

		// These constants define the offsets of the fields in a block2d entity.
		static readonly int Block2dRotationPos = 24;
		static readonly int Block2dPointerPos = 26;
		static readonly int SizeBlock2d = 27;

		// The curve constants
		static readonly int CurveNumptsPos = 35;
		/// <summary>
		/// The point count and curve type sit at slots 35 and 36, inside the member layout. They
		/// share the buffer with the member fields written alongside them.
		/// </summary>
		static readonly int CurveTypePos = 36;
		/// <summary>
		/// Curve points start at slot 164, and each point takes 2 *
		/// Constants.ModelManager.PositionSize slots.
		/// </summary>
		static readonly int CurvePtsPos = 164;
		static readonly int SizeCurve = 164;

		// These constants define the offsets of the fields in a solid entity.
		static readonly int SolidParentmemberPos = 24;
		static readonly int SolidShopmemberPos = 25;
		static readonly int SolidTypePos = 26;
		static readonly int SolidWhatsolidPos = 27;
		static readonly int SolidPointerPos = 28;
		static readonly int SolidVisibflagPos = 29;
		static readonly int SolidDummyflagPos = 30;
		static readonly int SolidVecptrPos = 31;
		static readonly int SolidNumboltingroupPos = 32;
		static readonly int SizeSolid = 33;

		// These constants define the offsets of the fields in a vdata entity.
		static readonly int VdataLengthPos = 24;
		/// <summary>
		/// VData bytes begin at VdataDataPos, which equals SizeVdata, and their byte count sits at
		/// VdataLengthPos.
		/// </summary>
		static readonly int VdataDataPos = 25;
		static readonly int SizeVdata = 25;

		// The size of a link entity.
		static readonly int SizeLink = 24;
		#endregion

		/// <summary>
		/// Both header images start zero-filled and hold meaningful data only after ReadFile or
		/// InitializeHeader.
		/// </summary>
		public Cad3DFile() {}

		/// <summary>
		/// Reads the version double from the first header image only. It reflects the file after
		/// ReadHeader, or the value passed to InitializeHeader.
		/// </summary>
		public double CadVersion
		{
			get
			{
				Buffer.BlockCopy(mHeader1, CadVersionPos * Constants.MiscWorkspace.SizeOfInt, mDoubleBuffer, 0, Constants.MiscWorkspace.SizeOfDouble);
				return mDoubleBuffer[0];
			}
		}

		/// <summary>
		/// Slot 0 of the header holds the last record number. ReadFile reads records FirstEntityPos
		/// through this value, so a file of 10 entities stores 12 here.
		/// </summary>
		public int NumberOfRecords 
		{
			get 
			{
				Buffer.BlockCopy(mHeader1, 0, mIntBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
				return mIntBuffer[0];
			}
			// Setters write both header images so the two copies stay identical, while getters
			// read only the first; the properties below follow the same rule.
			set 
			{
				mIntBuffer[0] = value;
				Buffer.BlockCopy(mIntBuffer, 0, mHeader1, 0, Constants.MiscWorkspace.SizeOfInt);
				Buffer.BlockCopy(mIntBuffer, 0, mHeader2, 0, Constants.MiscWorkspace.SizeOfInt);
			}
		}

		public int MaxCadPointer { set {
			mIntBuffer[0] = value;
			Buffer.BlockCopy(mIntBuffer, 0, mHeader1, MaxCadPtrPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
			Buffer.BlockCopy(mIntBuffer, 0, mHeader2, MaxCadPtrPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
		} }

		public int Max2dAssPointer { set {
			mIntBuffer[0] = value;
			Buffer.BlockCopy(mIntBuffer, 0, mHeader1, Max2dAssPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
			Buffer.BlockCopy(mIntBuffer, 0, mHeader2, Max2dAssPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
		} }

		public int Max3dAssPointer { set {
			mIntBuffer[0] = value;
			Buffer.BlockCopy(mIntBuffer, 0, mHeader1, Max3dAssPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
			Buffer.BlockCopy(mIntBuffer, 0, mHeader2, Max3dAssPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
		} }

		/// <summary>
		/// Stored as 1 for true and 0 for false.
		/// </summary>
		public bool DoAllSect { set {
			mIntBuffer[0] = value ? 1 : 0;
			Buffer.BlockCopy(mIntBuffer, 0, mHeader1, DoAllSectPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
			Buffer.BlockCopy(mIntBuffer, 0, mHeader2, DoAllSectPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
		} }

		/// <summary>
		/// Any nonzero slot reads as true; the setter stores 1 or 0.
		/// </summary>
		public bool RecoveredFromModel 
		{
			get 
			{
				Buffer.BlockCopy(mHeader1, RecoveredFromModelPos * Constants.MiscWorkspace.SizeOfInt, mIntBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
				return  mIntBuffer[0] != 0;
			}
			set 
			{
				mIntBuffer[0] = value ? 1 : 0;
				Buffer.BlockCopy(mIntBuffer, 0, mHeader1, RecoveredFromModelPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
				Buffer.BlockCopy(mIntBuffer, 0, mHeader2, RecoveredFromModelPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
			}
		}

		public bool IssueModel
		{
			get
			{
				Buffer.BlockCopy(mHeader1, IssueModelFlagPos * Constants.MiscWorkspace.SizeOfInt, mIntBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
				return mIntBuffer[0] != 0;
			}
			set
			{
				mIntBuffer[0] = value ? 1 : 0;
				Buffer.BlockCopy(mIntBuffer, 0, mHeader1, IssueModelFlagPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
				Buffer.BlockCopy(mIntBuffer, 0, mHeader2, IssueModelFlagPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
			}
		}

		public int CurrentLayer 
		{
			get 
			{
				Buffer.BlockCopy(mHeader1, CurrentLayerPos * Constants.MiscWorkspace.SizeOfInt, mIntBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
				return mIntBuffer[0];
			}
			set 
			{
				mIntBuffer[0] = value;
				Buffer.BlockCopy(mIntBuffer, 0, mHeader1, CurrentLayerPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
				Buffer.BlockCopy(mIntBuffer, 0, mHeader2, CurrentLayerPos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
			}
		}

		/// <summary>
		/// Returns exactly ModelIdentifierSize bytes decoded with the system default encoding,
		/// trailing space padding included, with no trimming.
		/// </summary>
		public string ModelIdentifier 
		{
			get {return System.Text.Encoding.Default.GetString(mHeader1, ModelIdentifierPos * Constants.MiscWorkspace.SizeOfInt, ModelIdentifierSize);}
			set
			{
				// The check uses the encoded byte count, because one character can take more than
				// one byte in the default encoding.
				int dataLength = System.Text.Encoding.Default.GetByteCount(value);
				if(dataLength <= ModelIdentifierSize)
				{
					System.Text.Encoding.Default.GetBytes(value, 0, value.Length, mHeader1, ModelIdentifierPos * Constants.MiscWorkspace.SizeOfInt);
					System.Text.Encoding.Default.GetBytes(value, 0, value.Length, mHeader2, ModelIdentifierPos * Constants.MiscWorkspace.SizeOfInt);
				}
				else
				{
					// An over-long value is not truncated. Resetting dataLength makes the loop
					// below fill the whole field with spaces.
					EventLog.LogError(this, "Model identifier is too long to write to cad3d.cad file");
					dataLength = 0;
				}

				// Pads with spaces after the written bytes; for a 5-byte value the loop fills
				// bytes 5 to 11.
				for(int strCount = dataLength; strCount < ModelIdentifierSize; strCount++)
				{
					mHeader1[ModelIdentifierPos * Constants.MiscWorkspace.SizeOfInt + strCount] = (byte)Constants.MiscWorkspace.SpaceCharacter;
					mHeader2[ModelIdentifierPos * Constants.MiscWorkspace.SizeOfInt + strCount] = (byte)Constants.MiscWorkspace.SpaceCharacter;
				}
			}
		}

		/// <summary>
		/// Returns a status string. It is a version error when the file's version is outside the
		/// tolerance around Constants.Version.CadFileVersion, and a read error when the file cannot
		/// be opened or any exception occurs. Entities already added to entityList stay there if a
		/// later record throws.
		/// </summary>
		public string ReadFile(string fileName, List<Entity> entityList)
		{
			string message = StruCadErrorStrings.Success;

			try
			{
				if ( OpenFile(fileName) )
				{
					// Both headers must be read in order before any entity, because each read
					// advances the shared stream position.
					ReadHeader(FirstHeader);
					ReadHeader(SecondHeader);

					double cadVersion = CadVersion;
					// A version within LinearTolerance of the expected one, in either direction,
					// is accepted. An older file gives CadFileVersionError, a newer one gives
					// CadFileLaterVersionError, and no entities are read in either case.
					if(cadVersion + Constants.ModelManager.LinearTolerance < Constants.Version.CadFileVersion)
					{
						message = StruCadErrorStrings.CadFileVersionError;
					}
					else if(cadVersion - Constants.ModelManager.LinearTolerance > Constants.Version.CadFileVersion)
					{
						message = StruCadErrorStrings.CadFileLaterVersionError;
					}
					else
					{
						// Read entites.
						int end = NumberOfRecords;
						// Records 1 and 2 are the headers, so entities run from FirstEntityPos to
						// NumberOfRecords inclusive. The leading count that OpenFile read into
						// mEnd does not bound this loop.
						for(int iRec = FirstEntityPos; iRec <= end; iRec++ )
						{
							// A record of an unhandled type is still consumed from the stream, but
							// comes back as null and is skipped.
							Entity entity = ReadEntity(iRec);
							if(entity != null)
								entityList.Add(entity);
						}
					}
				}
				else
				{
					message = StruCadErrorStrings.CadFileReadError;
				}
			}
			catch(Exception ex)
			{
				EventLog.LogError(this, ex.Message);
				message = StruCadErrorStrings.CadFileReadError;
			}
			finally
			{
				// Runs on every path, so the stream is closed whether reading succeeded, returned
				// an error or threw.
				CloseFile();
			}
			return message;
		}

		/// <summary>
		/// Writes the headers and then the non-null entities in list order. Entity order in the
		/// file is the list order. Returns a status string. The message is a write error when
		/// CreateFile fails or an exception is thrown.
		/// </summary>
		public string WriteFile(string fileName, List<Entity> entityList)
		{
			string message = StruCadErrorStrings.Success;

			try
			{
				if ( CreateFile(fileName) )
				{
					// Writes the starting count of 1 into slot 0 to reserve it. The real count is
					// written back by the second WriteFileSize, after every header and record has
					// been added to mEnd.
					WriteFileSize();

					// Write model headers.
					WriteHeader(FirstHeader);
					WriteHeader(SecondHeader);

					foreach( Entity entity in entityList )
					{
						// Write entites.
						if (entity != null)
						{
							WriteEntity( entity );
						}
					}
					// Padding is written after mEnd's last update, so the stored count covers the
					// leading slot, the headers and the records, but not the trailing zeros.
					ZeroPadding();
					WriteFileSize();
				}
				else
				{
					message = StruCadErrorStrings.CadFileWriteError;
				}
			}
			catch(Exception ex)
			{
				EventLog.LogError(this, ex.Message);
				message = StruCadErrorStrings.CadFileWriteError;
			}
			finally
			{
				// Closes even after an exception, leaving whatever was already written on disk.
				CloseFile();
			}
			return message;
		}


		/// <summary>
		/// Opens read-only while letting others read and write the file, then reads the leading
		/// count into mEnd. Returns false without throwing when the file is missing or when opening
		/// or that first read fails.
		/// </summary>
		public bool OpenFile(string cadFileName)
		{
			bool bSuccess = false;
			try
			{
				if ( File.Exists(cadFileName) )
				{
					mFileStream = new FileStream(cadFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					mEnd = ReadInt32();
					bSuccess = true;
				}
			}
			catch
			{
				CloseFile();
			}

			return bSuccess;
		}

		/// <summary>
		/// Creates or truncates the file. mEnd starts at 1 to count the leading length slot itself.
		/// On failure the error is logged and false is returned.
		/// </summary>
		public bool CreateFile(string cadFileName)
		{
			bool bSuccess = false;
			try
			{
				mFileStream = new FileStream(cadFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
				mEnd = 1;
				bSuccess = true;
			}
			catch(Exception ex)
			{
				CloseFile();
				EventLog.LogError(this, ex.Message);
				bSuccess = false;
			}
			return bSuccess;
		}

		/// <summary>
		/// Does nothing when no stream was ever opened; afterwards the field still refers to the
		/// closed stream.
		/// </summary>
		public void CloseFile()
		{
			if(mFileStream != null)
				mFileStream.Close();
		}

		/// <summary>
		/// Reads one int at the current stream position through mSecondaryBuffer, advancing by
		/// SizeOfInt bytes. It is used for the file count and for the length frames around headers
		/// and records.
		/// </summary>
		private int ReadInt32()
		{
			mFileStream.Read(mSecondaryBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
			Buffer.BlockCopy(mSecondaryBuffer, 0, mIntBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
			return mIntBuffer[0];
		}

		/// <summary>
		/// The entity-buffer getters take an index in int slots, not bytes, and multiply it by
		/// SizeOfInt. Each copies through a one-element scratch array and returns that element.
		/// </summary>
		private int GetInt32FromBuffer(int index)
		{
			Buffer.BlockCopy(mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, mIntBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
			return mIntBuffer[0];
		}

		/// <summary>
		/// Reads only the first SizeOfShort bytes of the slot, matching PutInt16ToBuffer.
		/// </summary>
		private short GetInt16FromBuffer(int index)
		{
			Buffer.BlockCopy(mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, mShortBuffer, 0, Constants.MiscWorkspace.SizeOfShort);
			return mShortBuffer[0];
		}

		private float GetFloatFromBuffer(int index)
		{
			Buffer.BlockCopy(mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, mFloatBuffer, 0, Constants.MiscWorkspace.SizeOfFloat);
			return mFloatBuffer[0];	
		}

		private double GetDoubleFromBuffer(int index)
		{
			Buffer.BlockCopy(mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, mDoubleBuffer, 0, Constants.MiscWorkspace.SizeOfDouble);
			return mDoubleBuffer[0];
		}

		/// <summary>
		/// Copies Constants.MiscWorkspace.PositionSize doubles starting at the slot, so valueArray
		/// must hold at least that many.
		/// </summary>
		private void GetVectorFromBuffer(int index, double[] valueArray)
		{
			Buffer.BlockCopy(mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, valueArray, 0, Constants.MiscWorkspace.SizeOfDouble * Constants.MiscWorkspace.PositionSize);
		}

		/// <summary>
		/// Decodes size bytes with the system default encoding. Trim strips the space padding that
		/// PutStringToBuffer adds, along with any leading spaces.
		/// </summary>
		private string GetStringFromBuffer(int index, int size, TrimString trim)
		{
			string result = System.Text.Encoding.Default.GetString(mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, size);
			if(trim == TrimString.Trim)
				result = result.Trim();

			return result;
		}

		/// <summary>
		/// Reads a header block framed by its slot count before and after. A declared length below
		/// HeaderLength fills only the front of the image and leaves the rest as it was. A length
		/// outside 0 to HeaderLength throws InvalidDataException.
		/// </summary>
		public void ReadHeader(int whichHeader)
		{
			int end = ReadInt32(); // Get length of preceding header.
			if(end < 0 || end > HeaderLength)
				throw new InvalidDataException("Header length in cad file is out of range");
			if(whichHeader == FirstHeader)
				mFileStream.Read(mHeader1, 0, end * Constants.MiscWorkspace.SizeOfInt);
			else
				mFileStream.Read(mHeader2, 0, end * Constants.MiscWorkspace.SizeOfInt);
			ReadInt32(); // Ignore trailing length/
		}

		/// <summary>
		/// Decodes the record at the stream position into a new Entity subclass chosen by the type
		/// code in slot 0, or returns null for an unhandled type. In both cases the whole record
		/// and its two length frames are consumed. iRec is kept only on solids. Throws
		/// InvalidDataException when a length field would read past the record or the stream.
		/// </summary>
		public Entity ReadEntity(int iRec)
		{
			int end = ReadInt32();

			// Rejects a record longer than what remains in the stream before anything is
			// allocated. The long arithmetic keeps a huge count from overflowing the comparison.
			if(end < 0 || (long)end * Constants.MiscWorkspace.SizeOfInt > mFileStream.Length - mFileStream.Position)
				throw new InvalidDataException("Record length in cad file is out of range");

			// The buffer only grows and keeps its size for later records. Old contents are not
			// copied because the record is read over them.
			if(end * Constants.MiscWorkspace.SizeOfInt > mEntityBuffer.Length)
				mEntityBuffer = new byte[end * Constants.MiscWorkspace.SizeOfInt];

			mFileStream.Read(mEntityBuffer, 0, end * Constants.MiscWorkspace.SizeOfInt);

			Entity.TypeIdentifier type = (Entity.TypeIdentifier)GetInt32FromBuffer(EntityTypePos);

			Entity entity = null;
			if(type == Entity.TypeIdentifier.Member || type == Entity.TypeIdentifier.Curve)
			{
				// Read in a member entity.
				Member member = null;
				if(type == Entity.TypeIdentifier.Member)
					member = new Member();
				else
					member = new Curve();

				// The member fields below apply to both types. A Curve is filled as a Member here
				// and gets its own fields afterwards.
				entity = member;

				// Align to start of buffer.
				member.Number = GetInt32FromBuffer(MemberNumberPos);
				member.CadPointer = GetInt32FromBuffer(MemberCadptrPos);
				// These two flags are true only when positive, matching the -1 that WriteEntity
				// stores for false. The Convert.ToBoolean flags further down are true for any
				// nonzero value.
				member.UserAttributes =  GetInt32FromBuffer(MemberUserattPos) > 0;
				member.Loads =  GetInt32FromBuffer(MemberLoadsPos) > 0;
				member.NotesIndex = GetInt32FromBuffer(MemberNotesPos);
				member.DisplayMode = (Constants.Graphics.WireDisplayMode)GetInt16FromBuffer(MemberDisplayModePos);
				member.Rotation = GetDoubleFromBuffer(MemberAnglePos);
				member.Group2D = GetInt32FromBuffer(MemberGroup2dPos);
				member.Group3D = GetInt32FromBuffer(MemberGroup3dPos);
				member.StockSizeIndex = GetInt32FromBuffer(MemberStocksizePos);
				member.MarkCategory = GetInt32FromBuffer(MemberMarkcatPos);
				member.EndTypeAIndex = GetInt32FromBuffer(MemberEndtypeaPos);
				member.EndTypeBIndex = GetInt32FromBuffer(MemberEndtypebPos);
				member.GradeIndex  = GetInt32FromBuffer(MemberGradePos);
				member.LocalXOffset = GetDoubleFromBuffer(MemberOffsetxPos);
				member.LocalYOffset = GetDoubleFromBuffer(MemberOffsetyPos);
				member.TopOfSteel = Convert.ToBoolean(GetInt32FromBuffer(MemberTosPos));
				member.SideOfSteel = Convert.ToBoolean(GetInt32FromBuffer(MemberSidePos));
				GetVectorFromBuffer(MemberOffsetaPos, member.GlobalOffsetAEnd);
				GetVectorFromBuffer(MemberOffsetbPos, member.GlobalOffsetBEnd);
				member.Dummy = Convert.ToBoolean(GetInt32FromBuffer(MemberDummyPos));
				member.CompoundID = GetInt32FromBuffer(MemberCompidPos);
				member.ConnectAEndIndex = GetInt32FromBuffer(MemberConnectaPos);
				member.ConnectBEndIndex  = GetInt32FromBuffer(MemberConnectbPos);

				// Load rows are read only when the flag is set; otherwise LoadValues is left as
				// the constructor set it.
				if(member.Loads)
				{
					member.LoadValues = new List<LoadValue>();
					for(int loadNum = 0; loadNum < MemberNumLoads; loadNum++)
					{
						double[] loads = new double[Constants.ModelManager.LoadsSize];
						for(int colomn = 0; colomn < Constants.ModelManager.LoadsSize; colomn++)
						{
							// Row-major table of doubles: row loadNum, column colomn is at
							// MemberAloadsPos + 2 * (LoadsSize * loadNum + colomn). With LoadsSize
							// 6, row 1 column 2 is at 66 + 2 * 8 = 82.
							loads[colomn] = GetDoubleFromBuffer(MemberAloadsPos + DoubleSize * (Constants.ModelManager.LoadsSize * loadNum + colomn));
						}
						member.LoadValues.Add(new LoadValue(loads));
					}
				}

				if(member.UserAttributes)
				{
					member.UserValues = new List<MemberUserValue>();
					for(int count = 0; count < Constants.ModelManager.NumUserAttsPerMember; count++)
					{
						// Only the stored index comes from the file; each value's text starts
						// empty.
						member.UserValues.Add(new MemberUserValue(GetInt32FromBuffer(MemberUservaliPos + count), string.Empty));
					}
				}

				if(type == Entity.TypeIdentifier.Curve)
				{
					Curve curve = entity as Curve;

					// Align to start of buffer.
					int numPoints = GetInt32FromBuffer(CurveNumptsPos);
					// The points must fit inside the record. With PositionSize 3, five points need
					// 164 + 2 * 3 * 5 = 194 slots, so end must be at least 194.
					if(numPoints < 0 || CurvePtsPos + (long)DoubleSize * Constants.ModelManager.PositionSize * numPoints > end)
						throw new InvalidDataException("Curve point count in cad file is out of range");
					curve.CurveType = GetInt32FromBuffer(CurveTypePos);
					curve.Points = new List<CurvePoint>();
					for(int pointCount = 0; pointCount < numPoints; pointCount++)
					{
						double[] coords = new double[Constants.ModelManager.PositionSize];
						GetVectorFromBuffer(CurvePtsPos + DoubleSize * Constants.ModelManager.PositionSize * pointCount, coords);
						// Each point takes its zero-based position in the record as its index.
						curve.Points.Add(new CurvePoint(pointCount, coords));
					}
				}
			}
			else if(type == Entity.TypeIdentifier.Grid)
			{
				// Read in a grid entity.
				Grid grid = new Grid();
				entity = grid;

				// Align to start of buffer.
				grid.Name = GetStringFromBuffer(GridNamePos, GridNameSize, TrimString.Trim);
			}
			else if(type == Entity.TypeIdentifier.Text)
			{
				// Read in a text entity.
				Text text = new Text();
				entity = text;

				// Align to start of buffer.
				GetVectorFromBuffer(TextStartPos, text.TextStartPosition);
				GetVectorFromBuffer(TextEndPos, text.TextEndPosition);
				text.FontStyle = GetInt32FromBuffer(TextStylePos);
				text.Alignment = GetInt32FromBuffer(TextAlignmentPos);
				text.FontSize = GetFloatFromBuffer(TextSizePos);
				text.FontNumber = GetInt32FromBuffer(TextFontPos);
				text.CodePage = GetInt32FromBuffer(TextCodePagePos);
				text.FontFamily = GetInt32FromBuffer(TextFamilyPos);

				int length = GetInt32FromBuffer(TextLengthPos);
				// Checked in bytes: content starting at slot 45 plus length bytes must end within
				// the record's end slots.
				if(length < 0 || (long)TextContentPos * Constants.MiscWorkspace.SizeOfInt + length > (long)end * Constants.MiscWorkspace.SizeOfInt)
					throw new InvalidDataException("Text length in cad file is out of range");
				// NoTrim keeps the text exactly as stored, spaces included.
				text.TextContent = GetStringFromBuffer(TextContentPos, length, TrimString.NoTrim);
			}
			else if(type == Entity.TypeIdentifier.Line)
			{
				// Read in a line entity.
				Line line = new Line();
				// Lines and links carry only the common fields read below.
				entity = line;
			}
			else if(type == Entity.TypeIdentifier.Arc)
			{
				// Read in an arc entity.
				Arc arc = new Arc();
				entity = arc;

				// Align to start of buffer.
				GetVectorFromBuffer(ArcCentrePos, arc.CentrePoint);
				arc.Radius = GetDoubleFromBuffer(ArcRadiusPos);
				arc.StartAngle = GetDoubleFromBuffer(ArcStartAnglePos);
				arc.EndAngle = GetDoubleFromBuffer(ArcEndAnglePos);
				arc.Vectors = GetInt32FromBuffer(ArcNumvecPos);
			}
			else if(type == Entity.TypeIdentifier.Fill)
			{
				// Read in a fill entity.
				Fill fill = new Fill();
				entity = fill;

				// Align to start of buffer.
				GetVectorFromBuffer(FillVert3Pos, fill.FillStartPosition);
				GetVectorFromBuffer(FillVert4Pos, fill.FillEndPosition);
			}
			else if(type == Entity.TypeIdentifier.Block2D)
			{
				// Read in a block2d entity.
				Block2D block2d = new Block2D();
				entity = block2d;

				// Align to start of buffer.
				block2d.Rotation = GetDoubleFromBuffer(Block2dRotationPos);
				block2d.BlockPtr = GetInt32FromBuffer(Block2dPointerPos);
			}
			else if(type == Entity.TypeIdentifier.Solid)
			{
				// Read in a solid entity.
				Solid solid = new Solid();
				entity = solid;
				// Solids keep the record number they were read from.
				solid.RecordNumber = iRec;
				// Align to start of buffer.
				solid.ParentMember = GetInt32FromBuffer(SolidParentmemberPos);
				solid.ShopMember = GetInt32FromBuffer(SolidShopmemberPos);
				solid.SolidType = GetInt32FromBuffer(SolidTypePos);
				solid.WhatSolid = GetInt32FromBuffer(SolidWhatsolidPos);
				solid.SolidPtr = GetInt32FromBuffer(SolidPointerPos);
				solid.VisibFlag = GetInt32FromBuffer(SolidVisibflagPos);
				solid.DummyFlag = GetInt32FromBuffer(SolidDummyflagPos);
				solid.VectorPtr = GetInt32FromBuffer(SolidVecptrPos);
				solid.NumBoltInGroup = GetInt32FromBuffer(SolidNumboltingroupPos);
			}
			else if(type == Entity.TypeIdentifier.VData)
			{
				// Read in a vdata entity.
				VData vdata = new VData();
				entity = vdata;

				// Align to start of buffer.
				vdata.Length = GetInt32FromBuffer(VdataLengthPos);
				// Same byte-range check as text content, measured from slot 25.
				if(vdata.Length < 0 || (long)VdataDataPos * Constants.MiscWorkspace.SizeOfInt + vdata.Length > (long)end * Constants.MiscWorkspace.SizeOfInt)
					throw new InvalidDataException("Data length in cad file is out of range");
				vdata.Data = GetStringFromBuffer(VdataDataPos, vdata.Length, TrimString.NoTrim);
			}
			else if(type == Entity.TypeIdentifier.Link)
			{
				// Read in a link entity.
				Link link = new Link();
				entity = link;
			}

			if(entity != null)
			{
				// Common fields are filled last for every handled type. Type is read again from
				// slot 0 and so matches the branch taken.
				entity.Type = (Entity.TypeIdentifier)GetInt32FromBuffer(EntityTypePos);
				entity.Deleted = Convert.ToBoolean(GetInt32FromBuffer(EntityDeletedPos));
				entity.LayerIndex = GetInt32FromBuffer(EntityLayerPos);
				entity.Colour = GetInt32FromBuffer(EntityColourPos);
				entity.LineStyle = (LineProperty.Type)GetInt32FromBuffer(EntityStylePos);
				entity.LineThickness = GetInt32FromBuffer(EntityThickPos);
				entity.Block2D = GetInt32FromBuffer(EntityBlock2dPos);
				GetVectorFromBuffer(EntityStartPos, entity.StartPosition);
				GetVectorFromBuffer(EntityEndPos, entity.EndPosition);
				entity.Attribute = GetInt32FromBuffer(EntityAttribPos);
				entity.View = GetInt32FromBuffer(EntityViewPos);
				entity.UniqueRecordID = GetInt32FromBuffer(EntityUniqueidPos);
				
				if(entity.Type == Entity.TypeIdentifier.Solid)
				{
					// The unique id stored for a solid is discarded and reset to 0.
					entity.UniqueRecordID = 0;
				}
			}

			// Consumes the trailing copy of the record length, leaving the stream at the next
			// record's leading length.
			ReadInt32();	// Ignore trailing length.
			return entity;
		}

		/// <summary>
		/// Writes one int at the current stream position through the same scratch arrays that
		/// ReadInt32 uses.
		/// </summary>
		private void WriteInt32(int value)
		{
			mIntBuffer[0] = value;
			Buffer.BlockCopy(mIntBuffer, 0, mSecondaryBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
			mFileStream.Write(mSecondaryBuffer, 0, Constants.MiscWorkspace.SizeOfInt);
		}

		/// <summary>
		/// Seeks to the start and writes mEnd there. Afterwards the stream sits just after slot 0,
		/// not at the end of the file.
		/// </summary>
		public void WriteFileSize()
		{
			mFileStream.Seek(0, SeekOrigin.Begin);
			WriteInt32(mEnd);
		}

		/// <summary>
		/// Always writes the full HeaderLength slots of the chosen image, framed by HeaderLength
		/// before and after. It adds HeaderLength + 2 to mEnd, covering the block and its two
		/// frames.
		/// </summary>
		public void WriteHeader(int whichHeader)
		{	
			WriteInt32(HeaderLength);

			if(whichHeader == FirstHeader)
				mFileStream.Write(mHeader1, 0, HeaderLength * Constants.MiscWorkspace.SizeOfInt);
			else if(whichHeader == SecondHeader)
				mFileStream.Write(mHeader2, 0, HeaderLength * Constants.MiscWorkspace.SizeOfInt);
			WriteInt32(HeaderLength);
			mEnd += HeaderLength + 2;
		}
 
		/// <summary>
		/// Grows the entity buffer to at least required bytes while copying the old contents. This
		/// keeps fields already put into a smaller buffer, which matters when a curve enlarges the
		/// buffer after its member fields are written.
		/// </summary>
		private void CheckBufferSize(int required)
		{
			if(required > mEntityBuffer.Length)
			{
				byte[] oldBuff = new byte[required];
				Buffer.BlockCopy(mEntityBuffer, 0, oldBuff, 0, mEntityBuffer.Length);
				mEntityBuffer = oldBuff;
			}
		}

		/// <summary>
		/// The Put helpers mirror the Get helpers: the index is in int slots, and the value is
		/// copied into the entity buffer at index * SizeOfInt bytes.
		/// </summary>
		private void PutInt32ToBuffer(int index, int value)
		{
			mIntBuffer[0] = value;
			Buffer.BlockCopy(mIntBuffer, 0, mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
		}

		private void PutInt16ToBuffer(int index, short value)
		{
			mShortBuffer[0] = value;
			Buffer.BlockCopy(mShortBuffer, 0, mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfShort);
		}

		private void PutFloatToBuffer(int index, float value)
		{
			mFloatBuffer[0] = value;
			Buffer.BlockCopy(mFloatBuffer, 0, mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfFloat);
		}

		private void PutDoubleToBuffer(int index, double value)
		{
			mDoubleBuffer[0] = value;
			Buffer.BlockCopy(mDoubleBuffer, 0, mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfDouble);
		}

		/// <summary>
		/// Writes value's bytes at the slot and pads with spaces up to size bytes. If the encoded
		/// value is longer than size, none of it is written, the whole field becomes spaces, and
		/// false is returned for the caller to log.
		/// </summary>
		private bool PutStringToBuffer(int index, string value, int size)
		{
			bool success = true;
			int dataLength = System.Text.Encoding.Default.GetByteCount(value);
			if(dataLength <= size)
			{
				System.Text.Encoding.Default.GetBytes(value, 0, value.Length, mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt);
			}
			else
			{
				success = false;
				dataLength = 0;
			}
			for(int strCount = dataLength; strCount < size; strCount++)
			{
				mEntityBuffer[index * Constants.MiscWorkspace.SizeOfInt + strCount] = (byte)Constants.MiscWorkspace.SpaceCharacter;
			}
			return success;
		}

		/// <summary>
		/// Stores intTrue or intFalse, so each field chooses how false is encoded, such as -1 for
		/// the member flags.
		/// </summary>
		private void PutBool32ToBuffer(int index, bool value, int intTrue, int intFalse)
		{
			if(value)
			{
				PutInt32ToBuffer(index, intTrue);
			}
			else
			{
				PutInt32ToBuffer(index, intFalse);
			}
		}

		/// <summary>
		/// Writes Constants.MiscWorkspace.PositionSize doubles from valueArray, which must hold at
		/// least that many.
		/// </summary>
		private void PutVectorToBuffer(int index, double[] valueArray)
		{
			Buffer.BlockCopy(valueArray, 0, mEntityBuffer, index * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfDouble * Constants.MiscWorkspace.PositionSize);
		}

		/// <summary>
		/// Builds one record in the entity buffer and appends it framed by its slot count before
		/// and after, adding end + 2 to mEnd. The type branch sets end and puts its own fields
		/// first; the common fields in slots 0 to 23 are put last.
		/// </summary>
		public void WriteEntity(Entity entity)
		{
			// Clearing the whole buffer first means every slot that no branch sets, such as slots
			// 7 and 23, is written as zero.
			int end = 0;
			// Clear buffer memory from potential previous use.
			for(int count = 0; count < mEntityBuffer.Length; count++)
				mEntityBuffer[count] = 0;

			if(entity.Type == Entity.TypeIdentifier.Member || entity.Type == Entity.TypeIdentifier.Curve)
			{
				Member member = entity as Member;
				// Allow for array size = 0 and position staying the same.
				end = SizeMember;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
				PutInt32ToBuffer(MemberNumberPos, member.Number);
				PutInt32ToBuffer(MemberCadptrPos, member.CadPointer);
				// These two flags are written as 1 or -1, not 1 or 0.
				PutBool32ToBuffer(MemberUserattPos, member.UserAttributes, Convert.ToInt32(true), FalseEqualsMinusOne);
				PutBool32ToBuffer(MemberLoadsPos, member.Loads, Convert.ToInt32(true), FalseEqualsMinusOne);
				PutInt32ToBuffer(MemberNotesPos, member.NotesIndex);
				PutInt16ToBuffer(MemberDisplayModePos, (short)member.DisplayMode);
				PutDoubleToBuffer(MemberAnglePos, member.Rotation);
				PutInt32ToBuffer(MemberGroup2dPos, member.Group2D);
				PutInt32ToBuffer(MemberGroup3dPos, member.Group3D);
				PutInt32ToBuffer(MemberStocksizePos, member.StockSizeIndex);
				PutInt32ToBuffer(MemberMarkcatPos, member.MarkCategory);
				PutInt32ToBuffer(MemberEndtypeaPos, member.EndTypeAIndex);
				PutInt32ToBuffer(MemberEndtypebPos, member.EndTypeBIndex);
				PutInt32ToBuffer(MemberGradePos, member.GradeIndex);
				PutDoubleToBuffer(MemberOffsetxPos, member.LocalXOffset);
				PutDoubleToBuffer(MemberOffsetyPos, member.LocalYOffset);
				PutInt32ToBuffer(MemberTosPos, Convert.ToInt32(member.TopOfSteel));
				PutInt32ToBuffer(MemberSidePos, Convert.ToInt32(member.SideOfSteel));
				PutVectorToBuffer(MemberOffsetaPos, member.GlobalOffsetAEnd);
				PutVectorToBuffer(MemberOffsetbPos, member.GlobalOffsetBEnd);
				PutInt32ToBuffer(MemberDummyPos, Convert.ToInt32(member.Dummy));
				PutInt32ToBuffer(MemberCompidPos, member.CompoundID);
				PutInt32ToBuffer(MemberConnectaPos, member.ConnectAEndIndex);
				PutInt32ToBuffer(MemberConnectbPos, member.ConnectBEndIndex);

				// With UserAttributes set, UserValues needs NumUserAttsPerMember entries. With
				// Loads set, LoadValues needs MemberNumLoads rows of LoadsSize values. Otherwise
				// the indexing in these loops throws.
				if(member.UserAttributes)
				{
					for(int valCount = 0; valCount < Constants.ModelManager.NumUserAttsPerMember; valCount++)
					{
						PutInt32ToBuffer(MemberUservaliPos + valCount, member.UserValues[valCount].Index);
					}
				}

				if(member.Loads)
				{
					for(int loadNum = 0; loadNum < MemberNumLoads; loadNum++)
					{
						for(int colomn = 0; colomn < Constants.ModelManager.LoadsSize; colomn++)
						{
							PutDoubleToBuffer(MemberAloadsPos + DoubleSize * (Constants.ModelManager.LoadsSize * loadNum + colomn), member.LoadValues[loadNum].Loads[colomn]);
						}
					}
				}

				if(entity.Type == Entity.TypeIdentifier.Curve)
				{
					Curve curve = entity as Curve;
					
					// Allow for array size = 0 and position staying the same.
	 				end = SizeCurve + Constants.ModelManager.PositionSize * DoubleSize * curve.Points.Count;
					// Curve record length is 164 fixed slots plus 2 * PositionSize slots per
					// point, so with PositionSize 3 and four points end is 164 + 24 = 188. The
					// enlarged buffer keeps the member fields already put.
					CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);

					// Align to start of buffer.
					PutInt32ToBuffer(CurveNumptsPos, curve.Points.Count);
					PutInt32ToBuffer(CurveTypePos, curve.CurveType);
					for(int pointCount = 0; pointCount < curve.Points.Count; pointCount++)
					{
						PutVectorToBuffer(CurvePtsPos + Constants.ModelManager.PositionSize * DoubleSize * pointCount, curve.Points[pointCount].Coordinates);
					}
				}
			}
			else if(entity.Type == Entity.TypeIdentifier.Grid)
			{
				Grid grid = entity as Grid;

				// Allow for array size = 0 and position staying the same.
				end = SizeGrid;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
				// A name longer than GridNameSize bytes is logged and stored as spaces, and the
				// record is still written.
				if(!PutStringToBuffer(GridNamePos, grid.Name, GridNameSize))
				{
					string msg = string.Format("Unable to write grid name {0} to cad file", grid.Name);
					EventLog.LogError(this, msg);
				}
			}
			else if(entity.Type == Entity.TypeIdentifier.Text)
			{
				Text text = entity as Text;
				// Length is counted in encoded bytes. end = 45 + dataLength / SizeOfInt + 1 always
				// leaves room; with 4-byte slots, 10 bytes give 45 + 2 + 1 = 48 slots, which is 12
				// bytes of space.
				int dataLength = System.Text.Encoding.Default.GetByteCount(text.TextContent);
				// Allow for array size = 0 and position staying the same.
				end = SizeText + dataLength / Constants.MiscWorkspace.SizeOfInt + 1;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
				PutVectorToBuffer(TextStartPos, text.TextStartPosition);
				PutVectorToBuffer(TextEndPos, text.TextEndPosition);
				PutInt32ToBuffer(TextStylePos, text.FontStyle);

				PutInt32ToBuffer(TextAlignmentPos, text.Alignment);
				PutFloatToBuffer(TextSizePos, text.FontSize);
				PutInt32ToBuffer(TextFontPos, text.FontNumber);
				PutInt32ToBuffer(TextCodePagePos, text.CodePage);
				PutInt32ToBuffer(TextFamilyPos, text.FontFamily);
				PutInt32ToBuffer(TextLengthPos, dataLength);

				// The field size is the text's own byte count, so no space padding is added. Bytes
				// after it, up to the record end, stay zero from the clearing.
				if(!PutStringToBuffer(TextContentPos, text.TextContent, dataLength))
				{
					string msg = string.Format("Unable to write text entity {0} to cad file", text.TextContent);
					EventLog.LogError(this, msg);
				}
			}
			else if(entity.Type == Entity.TypeIdentifier.Line)
			{
				// Allow for array size = 0 and position staying the same.
				end = SizeLine;
				// A line record is just the 24 common slots.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
			}
			else if(entity.Type == Entity.TypeIdentifier.Arc)
			{
				Arc arc = entity as Arc;

				// Allow for array size = 0 and position staying the same.
				end = SizeArc;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
				PutVectorToBuffer(ArcCentrePos, arc.CentrePoint);
				PutDoubleToBuffer(ArcRadiusPos, arc.Radius);
				PutDoubleToBuffer(ArcStartAnglePos, arc.StartAngle);
				PutDoubleToBuffer(ArcEndAnglePos, arc.EndAngle);
				PutInt32ToBuffer(ArcNumvecPos, arc.Vectors);
			}
			else if(entity.Type == Entity.TypeIdentifier.Fill)
			{
				Fill fill = entity as Fill;

				// Allow for array size = 0 and position staying the same.
				end = SizeFill;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
				PutVectorToBuffer(FillVert3Pos, fill.FillStartPosition);
				PutVectorToBuffer(FillVert4Pos, fill.FillEndPosition);
			}
			else if(entity.Type == Entity.TypeIdentifier.Block2D)
			{
				Block2D block2d = entity as Block2D;
		
				// Allow for array size = 0 and position staying the same.
				end = SizeBlock2d;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
				PutDoubleToBuffer(Block2dRotationPos, block2d.Rotation);
				PutInt32ToBuffer(Block2dPointerPos, block2d.BlockPtr);
			}
			else if(entity.Type == Entity.TypeIdentifier.Solid)
			{
				Solid solid = entity as Solid;

				// Allow for array size = 0 and position staying the same.
				end = SizeSolid;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
				PutInt32ToBuffer(SolidParentmemberPos, solid.ParentMember);
				PutInt32ToBuffer(SolidShopmemberPos, solid.ShopMember);
				PutInt32ToBuffer(SolidTypePos, solid.SolidType);
				PutInt32ToBuffer(SolidWhatsolidPos, solid.WhatSolid);
				PutInt32ToBuffer(SolidPointerPos, solid.SolidPtr);
				PutInt32ToBuffer(SolidVisibflagPos, solid.VisibFlag);
				PutInt32ToBuffer(SolidDummyflagPos, solid.DummyFlag);
				PutInt32ToBuffer(SolidVecptrPos, solid.VectorPtr);
				PutInt32ToBuffer(SolidNumboltingroupPos, solid.NumBoltInGroup);
			}
			else if(entity.Type == Entity.TypeIdentifier.Link)
			{
				// Allow for array size = 0 and position staying the same.
				end = SizeLink;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
			}
			else if(entity.Type == Entity.TypeIdentifier.VData)
			{
				// Record size and field width come from vdata.Length, not from Data. Data is
				// space-padded to that width, or logged and written as all spaces when its
				// encoding is longer.
				VData vdata = entity as VData;
				// Allow for array size = 0 and position staying the same.
				end = SizeVdata + vdata.Length / Constants.MiscWorkspace.SizeOfInt + 1;

				// Align to start of buffer.
				CheckBufferSize(end * Constants.MiscWorkspace.SizeOfInt);
				PutInt32ToBuffer(VdataLengthPos, vdata.Length);
				if(!PutStringToBuffer(VdataDataPos, vdata.Data, vdata.Length))
				{
					string msg = string.Format("Unable to write vdata entity {0} to cad file", vdata.Data);
					EventLog.LogError(this, msg);
				}
			}

			// Common fields go in last, over slots 0 to 23, which no type branch touches.
			PutInt32ToBuffer(EntityTypePos, (int)entity.Type);
			PutInt32ToBuffer(EntityDeletedPos, Convert.ToInt32(entity.Deleted));
			PutInt32ToBuffer(EntityLayerPos, entity.LayerIndex);
			PutInt32ToBuffer(EntityColourPos, entity.Colour);
			PutInt32ToBuffer(EntityStylePos, (int)entity.LineStyle);
			PutInt32ToBuffer(EntityThickPos, entity.LineThickness);
			PutInt32ToBuffer(EntityBlock2dPos, entity.Block2D);
			PutVectorToBuffer(EntityStartPos, entity.StartPosition);
			PutVectorToBuffer(EntityEndPos, entity.EndPosition);
			PutInt32ToBuffer(EntityAttribPos, entity.Attribute);
			PutInt32ToBuffer(EntityViewPos, entity.View);
			PutInt32ToBuffer(EntityUniqueidPos, entity.UniqueRecordID);

			// Write to file.
			WriteInt32(end);
			mFileStream.Write(mEntityBuffer, 0, end * Constants.MiscWorkspace.SizeOfInt);
			WriteInt32(end);
			// The count grows by the record's slots plus its two length frames; for a 37-slot arc
			// that is 39.
			mEnd += end + 2;
		}

		/// <summary>
		/// Appends zero slots so the file ends on a 256-slot boundary as measured by mEnd, without
		/// increasing mEnd. When mEnd is already a multiple of 256, a full 256 zero slots are
		/// written. For example, mEnd 12100 leaves remainder 12100 - 47 * 256 = 68, so 188 slots
		/// are added.
		/// </summary>
		public void ZeroPadding()
		{
			int quotient,remainder;
			quotient = mEnd / RecordSize;
			remainder = mEnd - (quotient * RecordSize);
			int fillCount = RecordSize - remainder;

			// Pad to boundary of end of record so that it starts at beginning of next record.
			CheckBufferSize(fillCount * Constants.MiscWorkspace.SizeOfInt);

			// Clearing entity buffer should be redundant because this method is only called after a record is written.
			for(int count = 0; count < fillCount * Constants.MiscWorkspace.SizeOfInt; count++)
				mEntityBuffer[count] = 0;

			mFileStream.Write(mEntityBuffer, 0, fillCount * Constants.MiscWorkspace.SizeOfInt);
		}

		/// <summary>
		/// Initializes both model headers with default settings.
		/// </summary>
		public void InitializeHeader(double cadVersion, ViewportData[] viewportData, int[] globalSnaps, int[] globalCadModes, double profilePos)
		{
			// Both images receive the same defaults, so the two copies in the file stay identical.
			InitializeHeader(mHeader1, cadVersion, viewportData, globalSnaps, globalCadModes, profilePos);
			InitializeHeader(mHeader2, cadVersion, viewportData, globalSnaps, globalCadModes, profilePos);
		}

		/// <summary>
		/// Header helpers take the image explicitly so InitializeHeader can fill either copy;
		/// positions are in int slots.
		/// </summary>
		private void PutInt32ToHeader(byte[] header, int pos, int value)
		{
			mIntBuffer[0] = value;
			Buffer.BlockCopy(mIntBuffer, 0, header, pos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfInt);
		}

		private void PutDoubleToHeader(byte[] header, int pos, double value)
		{
			mDoubleBuffer[0] = value;
			Buffer.BlockCopy(mDoubleBuffer, 0, header, pos * Constants.MiscWorkspace.SizeOfInt, Constants.MiscWorkspace.SizeOfDouble);
		}

		/// <summary>
		/// A value that fits is written and padded with spaces to size bytes, so "." in a 52-byte
		/// field becomes one dot followed by 51 spaces.
		/// </summary>
		private void PutStringToHeader(byte[] header, int pos, string value, int size)
		{
			int dataLength = System.Text.Encoding.Default.GetByteCount(value);
			if(dataLength <= size)
			{
				System.Text.Encoding.Default.GetBytes(value, 0, value.Length, header, pos * Constants.MiscWorkspace.SizeOfInt);
			}
			else
			{
				string msg = string.Format("Unable to write value {0} to cad3d.cad file {1}", value);
				EventLog.LogError(this, msg);
				dataLength = 0;
			}
			for(int strCount = dataLength; strCount < size; strCount++)
			{
				header[pos * Constants.MiscWorkspace.SizeOfInt + strCount] = (byte)Constants.MiscWorkspace.SpaceCharacter;
			}
		}

		/// <summary>
		/// Fills one header image. viewportData needs NumberOfViewports entries, globalSnaps at
		/// least 13 and globalCadModes at least 14, because fixed indices up to 12 and 13 are read.
		/// Only the listed fields are set; the rest of the image keeps its previous contents.
		/// </summary>
		private void InitializeHeader(byte[] header, double cadVersion, ViewportData[] viewportData, int[] globalSnaps, int[] globalCadModes, double profilePos)
		{
			PutDoubleToHeader(header, CadVersionPos, cadVersion);

			PutInt32ToHeader(header, CurrentLayerPos,				DefaultLayer);
			PutInt32ToHeader(header, CurrentColourPos,				DefaultColour);
			PutInt32ToHeader(header, CurrentStylePos,				DefaultStyle);
			PutInt32ToHeader(header, CurrentLineThickness,			DefaultThickness);
			PutInt32ToHeader(header, SinglePortPos,					TrueEqualsOne);
			PutInt32ToHeader(header, CurrentViewportNumberPos,		DefaultPortNumber);
			PutDoubleToHeader(header, GridLabelSizePos,				-1.0);
			PutInt32ToHeader(header, UcsIconOnOffPos,				TrueEqualsOne);
			PutInt32ToHeader(header, UcsIconLocationPos,			TrueEqualsOne);
			PutInt32ToHeader(header, MemberGraphicsPos,				DefaultMemberGraphics);

			// Grid spacing is a vector of doubles holding 1000 in the first two components and 0
			// in the third.
			double[] gridSpacing = new double[Constants.ModelManager.PositionSize];
			gridSpacing[0] = DefaultGridSpacing;
			gridSpacing[1] = DefaultGridSpacing;
			gridSpacing[2] = 0.0;
			Buffer.BlockCopy(gridSpacing, 0, header, GridSpacingPos * Constants.MiscWorkspace.SizeOfInt, Constants.ModelManager.PositionSize * Constants.MiscWorkspace.SizeOfDouble);

			PutInt32ToHeader(header, GridStatePos,					0);
			PutInt32ToHeader(header, GridColourPos,					DefaultGridColour);


			// Per-viewport values are grouped by component, not by viewport: component k of
			// viewport p goes to p + k * NumberOfViewports. With 4 viewports, viewport 1's
			// vertical minimum lands at index 5.
			double[] extent = new double[ExtentsSize * Constants.ModelManager.NumberOfViewports];
			double[] viewOut = new double[Constants.ModelManager.PositionSize * Constants.ModelManager.NumberOfViewports];
			double[] viewRight = new double[Constants.ModelManager.PositionSize * Constants.ModelManager.NumberOfViewports];
			double[] viewUp = new double[Constants.ModelManager.PositionSize * Constants.ModelManager.NumberOfViewports];
			double[] viewTarget = new double[Constants.ModelManager.PositionSize * Constants.ModelManager.NumberOfViewports];
			int[] viewportWireAndSolid = new int[Constants.ModelManager.NumberOfViewports];

			for(int port = 0; port < Constants.ModelManager.NumberOfViewports; port++)
			{
				extent[port] = viewportData[port].HorizontalMinimum;
				extent[port + Constants.ModelManager.NumberOfViewports] = viewportData[port].VerticalMinimum;
				extent[port + 2 * Constants.ModelManager.NumberOfViewports] = viewportData[port].HorizontalMaximum;
				extent[port + 3 * Constants.ModelManager.NumberOfViewports] = viewportData[port].VerticalMaximum;

				Vector3 out1 = viewportData[port].Out;
				Vector3 right1 = viewportData[port].Right;
				Vector3 up1 = viewportData[port].Up;
				Vector3 target1 = viewportData[port].Target;
				for(int tempCount = 0; tempCount < Constants.ModelManager.PositionSize; tempCount++)
				{
					// Only the first PositionSize values of each view vector are stored.
					viewOut[port + tempCount * Constants.ModelManager.NumberOfViewports] = out1.ToArray()[tempCount];
					viewRight[port + tempCount * Constants.ModelManager.NumberOfViewports] = right1.ToArray()[tempCount];
					viewUp[port + tempCount * Constants.ModelManager.NumberOfViewports] = up1.ToArray()[tempCount];
					viewTarget[port + tempCount * Constants.ModelManager.NumberOfViewports] = target1.ToArray()[tempCount];
				}
				// Every viewport gets the same wire-and-solid default, whatever viewportData
				// holds.
				viewportWireAndSolid[port] = DefaultWireAndSolid;
			}
			Buffer.BlockCopy(extent,	0, header, ViewExtentsPos * Constants.MiscWorkspace.SizeOfInt,		ExtentsSize * Constants.ModelManager.NumberOfViewports * Constants.MiscWorkspace.SizeOfDouble);
			Buffer.BlockCopy(viewOut,   0, header, ViewOutPos * Constants.MiscWorkspace.SizeOfInt,			Constants.ModelManager.PositionSize * Constants.ModelManager.NumberOfViewports * Constants.MiscWorkspace.SizeOfDouble);
			Buffer.BlockCopy(viewRight, 0, header, ViewRightPos * Constants.MiscWorkspace.SizeOfInt,		Constants.ModelManager.PositionSize * Constants.ModelManager.NumberOfViewports * Constants.MiscWorkspace.SizeOfDouble);
			Buffer.BlockCopy(viewUp,    0, header, ViewUpPos * Constants.MiscWorkspace.SizeOfInt,			Constants.ModelManager.PositionSize * Constants.ModelManager.NumberOfViewports * Constants.MiscWorkspace.SizeOfDouble);
			Buffer.BlockCopy(viewTarget,0, header, ViewTargetPos * Constants.MiscWorkspace.SizeOfInt,		Constants.ModelManager.PositionSize * Constants.ModelManager.NumberOfViewports * Constants.MiscWorkspace.SizeOfDouble);
			Buffer.BlockCopy(viewportWireAndSolid, 0, header, ViewportWireAndSolidPos * Constants.MiscWorkspace.SizeOfInt,	Constants.ModelManager.NumberOfViewports * Constants.MiscWorkspace.SizeOfInt);


			PutInt32ToHeader(header,		HeaderTextFontPos,		0);
			PutDoubleToHeader(header,		HeaderTextAspectPos,	Constants.ModelManager.TextAspectRatio);
			PutDoubleToHeader(header,		HeaderTextSpacePos,		Constants.ModelManager.TextSpaceRatio);
			PutDoubleToHeader(header,		HeaderTextShearPos,		0.0);
			PutDoubleToHeader(header,		HeaderTextHeightPos,	50.0);
			PutDoubleToHeader(header,		HeaderTextAnglePos,		0.0);

			mCharBuffer = new char[SizeDimensionStrings];
			PutDoubleToHeader(header, DrawingScalePos,		1.0);
			PutStringToHeader(header, DimensionLayerPos,	".", SizeDimensionStrings);
			PutStringToHeader(header, DimensionBlockPos,	".", SizeDimensionStrings);
			PutStringToHeader(header, LabelBoxPos,			".", SizeDimensionStrings);
			PutStringToHeader(header, LabelBlockPos,		".", SizeDimensionStrings);
			PutStringToHeader(header, DimensionExtLayerPos, " ", SizeDimensionStrings);
			PutStringToHeader(header, DimensionTextLayerPos," ", SizeDimensionStrings);
			PutStringToHeader(header, LabelLayerPos,		"0", SizeDimensionStrings);
			PutStringToHeader(header, DimensionColourPos,	".", SizeDimensionColour);
			PutInt32ToHeader(header, DimensionAutoPos,		1);
			PutInt32ToHeader(header, DimensionLtdimPos,		1);
			PutInt32ToHeader(header, DimensionLtextPos,		5);
			PutDoubleToHeader(header, DimensionTszPos,		0.0);
			PutDoubleToHeader(header, DimensionAszPos,		3.0);
			PutDoubleToHeader(header, DimensionAspPos,		6.0);
			PutDoubleToHeader(header, DimensionCenPos,		3.0);
			PutDoubleToHeader(header, DimensionExoPos,		1.5);
			PutDoubleToHeader(header, DimensionExePos,		1.5);
			PutDoubleToHeader(header, DimensionTxtPos,		3.0);
			PutDoubleToHeader(header, DimensionTvpPos,		0.5);
			PutDoubleToHeader(header, DimensionScalePos,	1.0);
			PutDoubleToHeader(header, DimensionLfacPos,		1.0);
			PutDoubleToHeader(header, DimensionLrndPos,		1.0);

			PutDoubleToHeader(header, LabelTxtPos,			3.0);
			PutDoubleToHeader(header, LabelAszPos,			3.0);
			PutDoubleToHeader(header, LabelClrPos,			1.5);

			PutDoubleToHeader(header, ConstructionDstPos,	50000.0);
			PutInt32ToHeader(header, ConstructionTypPos,	5);


			// Snap mode is 1 unless one of the first NumberOfSnaps - 1 snap flags equals exactly
			// 1, in which case it becomes 3.
			int snapMode = 1;
			for(int count = 0; count < GlobalOptions.NumberOfSnaps - 1; count++)
			{
				if(globalSnaps[count] == 1)
					snapMode = 3;
			}
			PutInt32ToHeader(header, SnapModePos,			snapMode);
			// Those same flags are copied as a block at GlobalSnapsPos, while entries 12 and 11
			// also go to their own impose and solid snap slots.
			Buffer.BlockCopy(globalSnaps, 0, header, GlobalSnapsPos * Constants.MiscWorkspace.SizeOfInt, (GlobalOptions.NumberOfSnaps - 1) * Constants.MiscWorkspace.SizeOfInt);
			PutInt32ToHeader(header, ImposeSnapPos,			globalSnaps[12]);
			PutInt32ToHeader(header, SolidSnapPos,			globalSnaps[11]);

			// globalCadModes indices do not follow header order: entry 2 goes to the wire slot at
			// 5332, and entry 12 to the update-solid slot at 4866. Keep this mapping when changing
			// modes.
			PutInt32ToHeader(header, CadModeLoadJointViewPos,		globalCadModes[0]);
			PutInt32ToHeader(header, CadModeLoadJointFitPos,		globalCadModes[1]);
			PutInt32ToHeader(header, CadModeLoadJointWirePos,		globalCadModes[2]);
			PutInt32ToHeader(header, CadModeLoadJointSolidPos,		globalCadModes[3]);

			PutInt32ToHeader(header, CadModeAutoModJointPos,		globalCadModes[4]);
			PutInt32ToHeader(header, CadModeAutoEndTypePos,			globalCadModes[5]);
			PutInt32ToHeader(header, CadModeUpdateSolidPos,		    globalCadModes[12]);
			PutInt32ToHeader(header, CadModeAutoMarkingPos,			globalCadModes[6]);
			PutDoubleToHeader(header, CadModeProfilePos,			profilePos);

			PutInt32ToHeader(header, CadModePutlibConfirmPos,		globalCadModes[7]);
			PutInt32ToHeader(header, CadModeModMacMenuPos,			globalCadModes[8]);
			PutInt32ToHeader(header, CadModeLoadJointAutoFitPos,	globalCadModes[9]);
			PutInt32ToHeader(header, CadModeBackupFreqPos,			globalCadModes[13]);
			PutInt32ToHeader(header, CadModeAutoUpdatePos,			globalCadModes[10]);
			PutInt32ToHeader(header, CadModeNewViewFitPos,			globalCadModes[11]);
		}

		/// <summary>
		/// Writes a text listing of a file beside it as fileName plus ".txt", one line per byte or
		/// per int slot, each giving the index, a tab and the value. In int mode a trailing partial
		/// slot is listed, with its missing bytes as zero.
		/// </summary>
		private static void DumpBinaryFile(string fileName, bool bDumpInt)
		{
			FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			using(StreamWriter sw = new StreamWriter(fileName + ".txt"))
			{
				long length = file.Length;
				long lengthInt = length / Constants.MiscWorkspace.SizeOfInt;
	
				if(lengthInt * Constants.MiscWorkspace.SizeOfInt < length)
					lengthInt++;
				byte[] dataByte = new byte[length];
				int[] dataInt = new int[lengthInt];
				// The whole file is read into memory in one call.
				if(file.Read(dataByte, 0, (int)length) != length)
				{
					throw new Exception();
				}
				if(bDumpInt)
				{
					Buffer.BlockCopy(dataByte, 0, dataInt, 0, (int)length);
					for(int count = 0; count < lengthInt; count++)
					{
						string strLine = string.Format("{0}\t{1}", count, dataInt[count]);
						sw.WriteLine(strLine);
					}
				}
				else
				{
					for(int count = 0; count < (int)length; count++)
					{
						string strLine = string.Format("{0}\t{1}", count, dataByte[count]);
						sw.WriteLine(strLine);
					}
				}
				sw.Close();
			}
			file.Close();
		}

		/// <summary>
		/// Writes the model identifier into both model headers of the cad file in the given model folder.
		/// </summary>
		/// <param name="modelPath">Model path</param>
		/// <param name="value">value to write</param>
		public static void UpdateModelHash(string modelPath, string value)
		{
			// Finds the model's cad file under Cad3dDirectory and, when it exists, overwrites the
			// identifier bytes in both header copies directly on disk. A missing file is skipped,
			// and any exception is shown in an error box rather than thrown.
			FileStream file = null;
            try
            {
                string cadFileName = Path.Combine(modelPath, Constants.Directories.Cad3dDirectory);
                cadFileName = Path.Combine(cadFileName, Constants.Files.CadFile);
                if (System.IO.File.Exists(cadFileName))
                {
                    file = System.IO.File.Open(cadFileName, FileMode.Open, FileAccess.ReadWrite);
    
                    byte[] header = new byte[ModelIdentifierSize];
                    int dataLength = System.Text.Encoding.Default.GetByteCount(value);
                    // Same rule as the ModelIdentifier setter: a value whose encoding is longer
                    // than the field is logged and replaced by spaces.
                    if(dataLength <= ModelIdentifierSize)
                    {
                        System.Text.Encoding.Default.GetBytes(value, 0, value.Length, header, 0);
                    }
                    else
                    {
                        EventLog.LogError(null, "Model identifier is too long to write to cad3d.cad file");
                        dataLength = 0;
                    }
    
                    for(int strCount = dataLength; strCount < ModelIdentifierSize; strCount++)
                    {
                        header[strCount] = (byte)Constants.MiscWorkspace.SpaceCharacter;
                    }
    
                    // Byte offsets assume full-length headers as WriteHeader produces. Slot 0 is
                    // the file count and slot 1 the first header's length, so the first copy is at
                    // slot 2 + 890 = 892. The second adds 6000 header slots, the trailing frame
                    // and the next leading frame, giving 6004 + 890 = 6894.
                    int offset = (2 + ModelIdentifierPos) * Constants.MiscWorkspace.SizeOfInt;
                    int offset2 = (HeaderLength + 4 + ModelIdentifierPos) * Constants.MiscWorkspace.SizeOfInt;
                    file.Seek(offset, SeekOrigin.Begin);
                    file.Write(header, 0, ModelIdentifierSize);
                    file.Seek(offset2, SeekOrigin.Begin);
                    file.Write(header, 0, ModelIdentifierSize);
                }
            }
			catch (System.Exception ex)
			{
                string msg = string.Format("UpdateModelHash failed with {0}", ex.Message);
                ErrorHandler.Instance.ReportErrorMessageBoxNoLog(msg, null, ErrorHandler.ErrorLevel.Error);
			}
			finally
			{
				if (file != null)
					file.Close();
			}
		}

		#region Private members
		/// <summary>
		/// Chooses whether GetStringFromBuffer strips surrounding spaces.
		/// </summary>
		private enum TrimString {NoTrim, Trim};

		/// <summary>
		/// Count of int slots written so far, slot 0 included; WriteFileSize stores it and OpenFile
		/// loads the stored value into it.
		/// </summary>
		int mEnd;
		FileStream mFileStream;

		/// <summary>
		/// In-memory images of the two header blocks, HeaderLength slots each; getters read
		/// mHeader1, setters write both.
		/// </summary>
		byte[] mHeader1 = new byte[HeaderLength * Constants.MiscWorkspace.SizeOfInt];
		byte[] mHeader2 = new byte[HeaderLength * Constants.MiscWorkspace.SizeOfInt];

		/// <summary>
		/// Working buffer for one record. It starts at one byte, is grown on demand by ReadEntity
		/// and CheckBufferSize, and never shrinks.
		/// </summary>
		byte[] mEntityBuffer = new byte[1];
		/// <summary>
		/// Scratch arrays for converting between bytes and typed values, shared by every helper, so
		/// each conversion finishes before the next begins.
		/// </summary>
		byte[] mSecondaryBuffer = new byte[Constants.MiscWorkspace.SizeOfInt];

		double[] mDoubleBuffer = new double[Constants.MiscWorkspace.PositionSize];
		int[] mIntBuffer = new int[1];
		char[] mCharBuffer = new char[1];
		short[] mShortBuffer = new short[1];
		float[] mFloatBuffer = new float[1];
		#endregion
	}
}
