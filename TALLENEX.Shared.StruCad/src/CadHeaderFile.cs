/*
 * Reads and writes the header section of a CAD table as fixed-size binary records: a version
 * string, layers with their levels, UCSs, blocks and font names. It builds on the buffered read
 * and write calls of BinaryFile. Each section is a 16-bit count followed by that many records, and
 * each reader mirrors its writer field by field, so any change to one side's field order or size
 * must be made on the other side too. Layer and UCS lists carry a null at index 0 so stored
 * indices are one-based, and levels are stored after all layers and refer back to them by that
 * index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad.ModelManagerContainers;
using TALLENEX.Shared.Utility;
using EventLog = TALLENEX.Shared.Utility.EventLog;
using TALLENEX.Shared.StruCad;


namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// Reads and writes the header part of the cad.tbl file, namely the version, layers,
    /// levels, UCSs, blocks and font names.
    /// </summary>
    public class CadHeaderFile : BinaryFile
    {
        /// <summary>
        /// Fixed width of the version text, used by both ReadVersion and WriteVersion, so a stored
        /// version must fit in 10 characters.
        /// </summary>
        private static readonly int VERSION_SIZE = 10;

        /// <summary>
        /// Byte size of one layer record: the name, five ints and two chars that
        /// ReadLayersAndLevels takes out and WriteLayersAndLevels puts in; only the total matters
        /// to the buffer, the field order is set by those two methods.
        /// </summary>
        private static readonly int LAYER_SIZE =
            Constants.ModelManager.LayerNameSize * Constants.MiscWorkspace.SizeOfChar + //name
            5 * Constants.MiscWorkspace.SizeOfInt + //color, visible, type, thickness, record id
            2 * Constants.MiscWorkspace.SizeOfChar; // frozen flag, level related model flag

        /// <summary>
        /// One level record is the one-based layer index followed by the elevation.
        /// </summary>
        private static readonly int LEVEL_SIZE = Constants.MiscWorkspace.SizeOfInt + Constants.MiscWorkspace.SizeOfDouble;
        /// <summary>
        /// One block record is the name, the count, an int that is not kept in memory, and the x
        /// and y of the origin.
        /// </summary>
        private static readonly int BLOCK_SIZE =
            Constants.ModelManager.BlockNameSize * Constants.MiscWorkspace.SizeOfChar + //name
            2 * Constants.MiscWorkspace.SizeOfInt + // number, position in block file
            2 * Constants.MiscWorkspace.SizeOfDouble; //position



        /// <summary>
        /// Size of a font name record.
        /// </summary>
        private static readonly int FontNameSize = 32; //chars

        /// <summary>
        /// Holds the raw version text from the last ReadVersion, before it is parsed.
        /// </summary>
        private string mVersion;


        /// <summary>
        /// constructor
        /// </summary>
        public CadHeaderFile()
        {
        }


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public double ReadVersion()
        {
            // Ends any pending buffered read first, matching the WriteEndBuffer call in
            // WriteVersion.
            ReadEndBuffer();
            mVersion = ReadString(VERSION_SIZE);
            // Parsed with the invariant culture, so a stored "3.5" reads as 3.5 whatever the
            // machine's locale; text that is not a number makes Convert throw.
            return Convert.ToDouble(mVersion, CultureInfo.InvariantCulture);
        }



        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<Layer> ReadLayersAndLevels()
        {
            var layerList = new List<Layer>();
            // zero'th is null layer
            layerList.Add(null);

            // Model flags are held apart because a flag only matters for a layer that a later
            // level record turns into a Level; this list has no null entry, so it lags layerList
            // by one index.
            var modelFlagList = new List<char>();

            {
                // 16-bit count of the layer records that follow.
                var nLayers = ReadInt16();

                for (var i = 0; i < nLayers; i++)
                {
                    // these must remain in this order
                    var layer = new Layer();
                    // Fields are taken in exactly the order WriteLayersAndLevels puts them, which
                    // differs from the order of the LAYER_SIZE comments.
                    ReadIntoBuffer(LAYER_SIZE);
                    layer.Name = GetStringFromBuffer(Constants.ModelManager.LayerNameSize);
                    layer.Colour = GetInt32FromBuffer();
                    // Any nonzero value counts as visible; the writer stores -1 for true.
                    layer.Visible = (GetInt32FromBuffer() != 0);
                    layer.Frozen = (GetCharFromBuffer() == '1');
                    layer.Style = (LineProperty.Type)GetInt32FromBuffer();
                    layer.Thickness = GetInt32FromBuffer();
                    // Read here to keep the buffer position; it is used only if a level later
                    // names this layer.
                    var modelFlag = GetCharFromBuffer();
                    layer.UniqueRecordID = GetInt32FromBuffer();
                    ReadEndBuffer();

                    layerList.Add(layer);
                    modelFlagList.Add(modelFlag);
                }
            }

            {
                // Levels follow all layer records, and each one names its layer by one-based
                // index.
                var nLevels = ReadInt16();
                var levelStructSize = Constants.MiscWorkspace.SizeOfInt + Constants.MiscWorkspace.SizeOfDouble;

                for (short i = 0; i < nLevels; i++)
                {
                    ReadIntoBuffer(levelStructSize);
                    var layerIndex = GetInt32FromBuffer();
                    var elevation = GetDoubleFromBuffer();
                    ReadEndBuffer();

                    // zeroth element of layer list is null so index zero is invalid for UORID
                    if (layerIndex > 0 && layerIndex < layerList.Count)
                    {
                        // The Level is built from the layer already read and replaces it in the
                        // list, so the returned list holds Level objects at those indices; an
                        // index of 0 or past the last layer is skipped after its record has been
                        // read, so the stream stays aligned.
                        var level = new Level(layerList[layerIndex], elevation);
                        // Because modelFlagList has no null at 0, layer index 3 takes its flag
                        // from modelFlagList[2], the third layer read.
                        level.Model = modelFlagList[layerIndex - 1] == '1';
                        layerList[layerIndex] = level;
                    }
                }
            }

            // The list always holds at least the null at index 0, so its count is the number of
            // layers plus one.
            return layerList;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<UCS> ReadUCSs()
        {
            var ucsList = new List<UCS>();
            ucsList.Add(null); // zero'th is null UCS

            var nUCSs = ReadInt16();
            for (var i = 0; i < nUCSs; i++)
            {
                var ucs = new UCS();
                ucsList.Add(ucs);

                // The name and record id form one buffer, and the origin, x axis and y axis each
                // follow as their own buffer of PositionSize doubles, the same four steps
                // WriteUCSs takes.
                ReadIntoBuffer(Constants.ModelManager.LayerNameSize + Constants.MiscWorkspace.SizeOfInt);
                ucs.Name = GetStringFromBuffer(Constants.ModelManager.LayerNameSize);
                ucs.UniqueRecordID = GetInt32FromBuffer();
                ReadEndBuffer();

                ReadIntoBuffer(Constants.MiscWorkspace.PositionSize * Constants.MiscWorkspace.SizeOfDouble);
                for (var j = 0; j < Constants.MiscWorkspace.PositionSize; j++)
                {
                    ucs.Origin[j] = GetDoubleFromBuffer();
                }
                ReadEndBuffer();

                ReadIntoBuffer(Constants.MiscWorkspace.PositionSize * Constants.MiscWorkspace.SizeOfDouble);
                for (var j = 0; j < Constants.MiscWorkspace.PositionSize; j++)
                {
                    ucs.XAxis[j] = GetDoubleFromBuffer();
                }
                ReadEndBuffer();

                ReadIntoBuffer(Constants.MiscWorkspace.PositionSize * Constants.MiscWorkspace.SizeOfDouble);
                for (var j = 0; j < Constants.MiscWorkspace.PositionSize; j++)
                {
                    ucs.YAxis[j] = GetDoubleFromBuffer();
                }
                ReadEndBuffer();
            }

            return ucsList;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<Block2D> ReadBlocks()
        {
            // Unlike layers and UCSs, blocks get no null entry, so this list is zero-based.
            var blockList = new List<Block2D>();

            var nBlocks = ReadInt16();
            // Same value as BLOCK_SIZE.
            var size = Constants.ModelManager.BlockNameSize * Constants.MiscWorkspace.SizeOfChar + //name
                    2 * Constants.MiscWorkspace.SizeOfInt + // number in block, position in block file
                    2 * Constants.MiscWorkspace.SizeOfDouble; //position

            for (var i = 0; i < nBlocks; i++)
            {
                var block2D = new Block2D();
                ReadIntoBuffer(size);
                block2D.Name = GetStringFromBuffer(Constants.ModelManager.BlockNameSize);
                block2D.Count = GetInt32FromBuffer();
                // The position-in-block-file value is read past and dropped; WriteBlocks stores 0
                // there.
                GetInt32FromBuffer();
                // Only x and y of the origin are stored.
                block2D.Origin[0] = GetDoubleFromBuffer();
                block2D.Origin[1] = GetDoubleFromBuffer();
                ReadEndBuffer();
                blockList.Add(block2D);
            }

            return blockList;
        }

        /// <summary>
        /// 
        /// </summary>
        public List<string> ReadFontNames()
        {
            var fontNameList = new List<string>();

            var nFonts = ReadInt16();
            for (var i = 0; i < nFonts; i++)
            {
                // Each name is a fixed field of FontNameSize characters read directly, without a
                // record buffer.
                var name = this.ReadString(FontNameSize);
                fontNameList.Add(name);
            }

            return fontNameList;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="layerList"></param>
        public void WriteLayersAndLevels(IList<Layer> layerList)
        {
            // write layers 
            {
                // Only non-null entries are written, so the null at index 0 is not counted.
                short nLayers = 0;
                foreach (var layer in layerList)
                {
                    if (layer != null)
                    {
                        ++nLayers;
                    }
                }

                WriteInt16(nLayers);
                // Levels found among the layers are collected in layer order for the level
                // section, which is written after all layer records.
                var levelList = new List<Level>();

                foreach (var layer in layerList)
                {
                    if (layer != null)
                    {
                        var level = layer as Level;
                        // A space is written for plain layers and non-model levels; only '1' reads
                        // back as a model level.
                        var levelModelChar = ' ';
                        if (level != null)
                        {
                            levelList.Add(level);
                            if (level.Model)
                            {
                                levelModelChar = '1';
                            }
                        }

                        //these must remain in this order
                        StartWriteBuffer(LAYER_SIZE);
                        // A name that doesn't fit is logged and writing goes on, so the record
                        // keeps its full size and the file stays aligned.
                        if (!PutStringIntoBuffer(layer.Name, Constants.ModelManager.LayerNameSize))
                        {
                            var msg = string.Format("Unable to write layer name {0} to cad header.tbl file", layer.Name);
                            EventLog.LogError(this, msg);
                        }

                        PutInt32IntoBuffer(layer.Colour);

                        if (layer.Visible)
                        {
                            // Any nonzero value reads back as visible.
                            PutInt32IntoBuffer(-1);
                        }
                        else
                        {
                            PutInt32IntoBuffer(0);
                        }

                        if (layer.Frozen)
                        {
                            PutCharIntoBuffer('1');
                        }
                        else
                        {
                            PutCharIntoBuffer('0');
                        }

                        // Style, thickness, model flag and record id come after the frozen char,
                        // the order ReadLayersAndLevels expects.
                        PutInt32IntoBuffer((Int32)layer.Style);
                        PutInt32IntoBuffer(layer.Thickness);
                        PutCharIntoBuffer(levelModelChar);
                        PutInt32IntoBuffer(layer.UniqueRecordID);
                        WriteBuffer();
                    }
                }

                // write levels
                {
                    // The level count is stored as a 16-bit value ahead of the level records.
                    var nLevels = (Int16)levelList.Count;
                    WriteInt16(nLevels);
                    for (Int16 i = 0; i < nLevels; i++)
                    {
                        var level = levelList[i];
                        // IndexOf gives the position in the list passed in, counting the null at
                        // 0. That is the one-based index ReadLayersAndLevels expects for a list
                        // laid out as it returns; for example, a level at layerList[2] is written
                        // as 2.
                        var layerIndex = layerList.IndexOf(level); // find index of layer
                        StartWriteBuffer(LEVEL_SIZE);
                        PutInt32IntoBuffer(layerIndex);
                        PutDoubleIntoBuffer(level.Elevation);
                        WriteBuffer();
                    }
                }
            }
        }


        /// <summary>
        /// Save ucs's
        /// </summary>
        /// <param name="ucsList"></param>
        public void WriteUCSs(IList<UCS> ucsList)
        {
            // Null entries, including the one at index 0, are neither counted nor written.
            short nUCS = 0;
            foreach (var ucs in ucsList)
            {
                if (ucs != null)
                {
                    ++nUCS;
                }
            }

            WriteInt16(nUCS);

            foreach (var ucs in ucsList)
            {
                if (ucs != null)
                {
                    // Same four buffers as ReadUCSs: the name and record id, then origin, x axis
                    // and y axis.
                    StartWriteBuffer(Constants.ModelManager.LayerNameSize + Constants.MiscWorkspace.SizeOfInt);
                    if (!PutStringIntoBuffer(ucs.Name, Constants.ModelManager.LayerNameSize))
                    {
                        // A failed name is logged and the record is still written in full.
                        var msg = string.Format("Unable to write UDS name {0} to cad header.tbl file", ucs.Name);
                        EventLog.LogError(this, msg);
                    }

                    PutInt32IntoBuffer(ucs.UniqueRecordID);
                    WriteBuffer();

                    StartWriteBuffer(Constants.MiscWorkspace.PositionSize * Constants.MiscWorkspace.SizeOfDouble);
                    for (var j = 0; j < Constants.MiscWorkspace.PositionSize; j++)
                    {
                        PutDoubleIntoBuffer(ucs.Origin[j]);
                    }

                    WriteBuffer();

                    StartWriteBuffer(Constants.MiscWorkspace.PositionSize * Constants.MiscWorkspace.SizeOfDouble);
                    for (var j = 0; j < Constants.MiscWorkspace.PositionSize; j++)
                    {
                        PutDoubleIntoBuffer(ucs.XAxis[j]);
                    }

                    WriteBuffer();

                    StartWriteBuffer(Constants.MiscWorkspace.PositionSize * Constants.MiscWorkspace.SizeOfDouble);
                    for (var j = 0; j < Constants.MiscWorkspace.PositionSize; j++)
                    {
                        PutDoubleIntoBuffer(ucs.YAxis[j]);
                    }
                    WriteBuffer();
                }
            }
        }


        /// <summary>
        /// Writes the section ReadBlocks reads: a 16-bit count of the non-null blocks, then one
        /// BLOCK_SIZE record for each.
        /// </summary>
        public void WriteBlocks(IList<Block2D> blockList)
        {
            short nBlockers = 0;
            foreach (var block2D in blockList)
            {
                if (block2D != null)
                {
                    ++nBlockers;
                }
            }

            WriteInt16(nBlockers);

            foreach (var block2D in blockList)
            {
                if (block2D != null)
                {
                    StartWriteBuffer(BLOCK_SIZE);
                    if (!PutStringIntoBuffer(block2D.Name, Constants.ModelManager.BlockNameSize))
                    {
                        var msg = string.Format("Unable to write block name {0} to cad header.tbl file", block2D.Name);
                        EventLog.LogError(this, msg);
                    }

                    PutInt32IntoBuffer(block2D.Count);
                    // Fills the position-in-block-file slot, which ReadBlocks ignores.
                    PutInt32IntoBuffer(0);
                    PutDoubleIntoBuffer(block2D.Origin[0]);
                    PutDoubleIntoBuffer(block2D.Origin[1]);
                    WriteBuffer();
                }
            }
        }


        /// <summary>
        /// 
        /// </summary>
        public void WriteFontNames(List<string> fontNameList)
        {
            // Every entry is counted and written, and each name takes one fixed FontNameSize
            // field, as ReadFontNames expects.
            WriteInt16((Int16)fontNameList.Count);

            foreach (var name in fontNameList)
            {
                this.WriteString(name, FontNameSize);
            }
        }



        /// <summary>
        /// Writes the version after ending the current buffer
        /// </summary>
        public void WriteVersion(string version)
        {
            // Ends the current buffer so the version goes out as plain text, matching
            // ReadEndBuffer in ReadVersion.
            WriteEndBuffer();
            // The version must fit in VERSION_SIZE characters; a failure is logged, not thrown.
            if (!WriteString(version, VERSION_SIZE))
            {
                var msg = "Unable to write version to cad header.tbl file";
                EventLog.LogError(this, msg);
            }
        }
    }
}
