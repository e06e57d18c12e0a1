/*
 * Holds a printer's machine description: its axes, per-axis lengths, feedrates, homing feedrates,
 * steps per mm, timeouts and endstops, plus its tools and build volume. The constructor fills in a
 * built-in default machine. loadXML then replaces it from a machine descriptor node, walking the
 * name, geometry/axis and tools/tool children in a fixed order. The parsed values live in shared
 * Point5d fields and dictionaries that the getters hand out, and mmToSteps and stepsToMM convert
 * positions with the stepsPerMM scales. Drive enablement, gear ratio and the current tool are
 * plain state that callers set and read back.
 */
using System;
using System.Collections.Generic; //for generic lists - easier to use in C# than ArrayList
using System.Xml;
using S3GLib.Enum;
using S3GLib.Point;

namespace S3GLib.Machine
{
    public class MachineModel
    {
        /// <summary>
        /// Endstop settings keyed by axis, filled for every axis the defaults or the descriptor
        /// define, including the tool axes A and B.
        /// </summary>
        Dictionary<AxisId, Endstops> endstops = new Dictionary<AxisId,Endstops>();
        /// <summary>
        /// Hardware motion axes; only X, Y and Z are ever added here.
        /// </summary>
        List<AxisId> axes = new List<AxisId>();
        /// <summary>
        /// Toolhead axes A and B from the descriptor; the defaults leave this empty.
        /// </summary>
        List<AxisId> toolaxes = new List<AxisId>();
        protected XmlNode xml;
        protected bool drivesEnabled = true;
        /// <summary>
        /// Last index given to changeGearRatio; nothing else in this class changes it.
        /// </summary>
        protected int gearRatio = 0;
        /// <summary>
        /// Per-axis length in mm, returned by getAxisLengths. The build volume is kept separately
        /// and can differ, as the default Y of 250 here against 200 there shows.
        /// </summary>
        private Point5d maximum;
        private Point5d maximumFeedrates;
        private Point5d homingFeedrates;
        private Point5d stepsPerMM;
        protected BuildVolume buildVolume;
        protected ToolheadsOffset toolheadsOffsets;
        private MachineType machineType;
        /// <summary>
        /// Tools keyed by index; getTools sorts these keys, while GetToolInfo walks them unsorted.
        /// </summary>
        protected Dictionary<int, ToolModel> tools = new Dictionary<int, ToolModel>();
        /// <summary>
        /// LoadDefault sets this to the default tool and selectTool changes it; loadXML leaves it as
        /// it was.
        /// </summary>
        protected int mCurrentTool = 0;
        /// <summary>
        /// Per-axis timeout in seconds; descriptor axes without a usable timeout get 20.
        /// </summary>
        private Point5d timeOut;
        /// <summary>
        /// Text summary with one line per parsed axis, rebuilt by each parseAxes call and empty
        /// under the defaults.
        /// </summary>
        private string mAxisInfo = "";
        private string mVolumeInfo = "";
        private string mMachineName = "";

        /// <summary>
        /// Defaults are loaded here so the model is usable even if loadXML is never called. The
        /// Point5d fields must exist before LoadDefault writes into them.
        /// </summary>
        public MachineModel()
        {
            //just set defaults
            buildVolume = new BuildVolume(100, 100, 100);
            toolheadsOffsets = new ToolheadsOffset(0, 0, 0);
            maximum =  new Point5d();
            maximumFeedrates = new Point5d();
            homingFeedrates = new Point5d();
            timeOut = new Point5d();
            // Every component starts at 1 step per mm, so an axis that neither LoadDefault nor the
            // descriptor sets converts one to one in mmToSteps and stepsToMM.
            stepsPerMM = new Point5d(1, 1, 1, 1, 1);   
             
            // LoadDefault uses Add on the axes, endstops and tools, so a second call on the same
            // instance would duplicate the axes and throw on the endstop and tool keys.
            LoadDefault();
        }

        /// <summary>
        /// parseAxes and parseTools clear the axes, tool axes, endstops and tools before refilling
        /// them. The per-axis limits and the build volume are only overwritten for axes the
        /// descriptor lists. Unlisted axes keep their default values.
        /// </summary>
        public void loadXML(XmlNode node)
        {
            //load from XML node
            xml = node;
            // xml must already be assigned because every parse step enumerates its child nodes;
            // parseType only records the name and type, and no later step reads them.
            parseType();            // get machine name
            parseAxes();            // get X, Y, Z toolhead hardware axes
            // parseTools also drops the default tool, so a descriptor whose tools lack the index
            // held in mCurrentTool leaves GetCurrentTool throwing KeyNotFoundException.
            parseTools();           // get tool (A, B)
            parseBuildVolume();     // set X, Y, Z from axes properties
            parseGCode();
        }

        // Set the default machine settings
        private void LoadDefault()
        {
            Base.logger.log("Load defautl MachineModel");
            // loadXML changes this type only when the name element begins with one of the two
            // recognised prefixes.
            machineType = MachineType.Daldanix;

            // After loadXML, X stays in axes and endstops only if the descriptor lists it, because
            // parseAxes clears both, while the values written here stay in the Point5d fields.
            AxisId axeId = AxisId.X;
            axes.Add(axeId);
            maximum.setAxis(axeId, 250);                     // mm
            maximumFeedrates.setAxis(axeId, 18000);          // mm/min
            homingFeedrates.setAxis(axeId, 2500);            // mm/min
            stepsPerMM.setAxis(axeId, 94.139704);            // steps/mm
            timeOut.setAxis(axeId, 20);                      // s
            endstops.Add(axeId, new Endstops(false, true));  // endstops
         
            axeId = AxisId.Y;
            axes.Add(axeId);
            maximum.setAxis(axeId, 250);                     // mm
            maximumFeedrates.setAxis(axeId, 18000);          // mm/min
            homingFeedrates.setAxis(axeId, 2500);            // mm/min
            stepsPerMM.setAxis(axeId, 94.139704);            // steps/mm
            timeOut.setAxis(axeId, 20);                      // s
            endstops.Add(axeId, new Endstops(false, true));  // endstops

            axeId = AxisId.Z;
            axes.Add(axeId);
            maximum.setAxis(axeId, 200);                     // mm
            maximumFeedrates.setAxis(axeId, 1170);           // mm/min
            homingFeedrates.setAxis(axeId, 1100);            // mm/min
            stepsPerMM.setAxis(axeId, 400);                  // steps/mm
            timeOut.setAxis(axeId, 20);                      // s
            // Z takes the reverse endstop pair of X and Y.
            endstops.Add(axeId, new Endstops(true, false));
          
     
            // A single default tool at index 0, which becomes the current tool; parseTools removes
            // it whenever loadXML runs.
            ToolModel toolx = new ToolModel();
            toolx.Name = "MK8";
            toolx.Index = 0;
            toolx.ToolClass = "extruder";
            toolx.hasMotor = true;
            toolx.motorIsStepper = true;
            toolx.MotorSteps = 3200;
            toolx.MotorStepperAxis = AxisId.X;
            toolx.MotorSpeedRPM = 3;
            toolx.hasFan = true;
            toolx.hasHeater = true;
            toolx.hasHeatedPlatform = false;
            tools.Add(0, toolx);
            mCurrentTool = toolx.Index;

            // parseBuildVolume later overwrites only the axes the descriptor lists.
            buildVolume.setX(250);              //mm
            buildVolume.setY(200);              //mm
            buildVolume.setZ(200);              //mm
        }

        private void parseType()
        {
            // Only the first direct child named name is used; without one, the type and
            // mMachineName keep their earlier values.
            foreach (XmlNode node in xml)
            {
                if (node.Name == "name")                    // get machine name
                {
                    string machineTypeString = node.InnerText.Trim();
                    Base.logger.log("Load " + machineTypeString);
                    // The prefix match is case-sensitive. A name matching neither prefix still
                    // sets mMachineName, while machineType keeps its previous value.
                    if (machineTypeString.StartsWith("Norrirel"))
                        machineType = MachineType.Norrirel;
                    else if (machineTypeString.StartsWith("Daldanix"))
                        machineType = MachineType.Daldanix;
                    mMachineName = machineTypeString;
                    break;
                }
            }
        }

        private void parseAxes()
        {
            // The clearing happens even when no geometry node exists, which leaves no axes or
            // endstops at all after loadXML.
            axes.Clear();
            toolaxes.Clear();
            endstops.Clear();
            mAxisInfo = "";
            foreach (XmlNode node in xml)
            {
                // Only the first geometry node is read, because of the break after its axes.
                if (node.Name == "geometry")
                {
                    //parse axes
                    foreach (XmlNode xmlNode in node.ChildNodes)
                    {
                        if (xmlNode.Name == "axis")
                        {
                            string idStr = xmlNode.Attributes["id"].Value;
                            try
                            {
                                // Upper-casing lets "x" match AxisId.X. An id that is not an
                                // AxisId name makes Enum.Parse throw, and the outer catch logs it
                                // and skips that axis.
                                AxisId axeId = (AxisId)System.Enum.Parse(typeof(AxisId), idStr.ToUpper());

                                if (axeId == AxisId.X ||
                                    axeId == AxisId.Y ||
                                    axeId == AxisId.Z)
                                {   // For X, Y, Z hardware axes, the axisId is "X", "Y" and "Z"
                                    axes.Add(axeId);
                                }
                                else if (axeId == AxisId.A ||
                                    axeId == AxisId.B)
                                {   // For Toolhead axes, the axisId is "A" and "B"
                                    toolaxes.Add(axeId);
                                }


                                double length = 0;                      //mm
                                double maxfeedrate = 0;                 //mm/min
                                double homingfeedrate = 0;              //mm/min
                                double stepspermm = 1;                  //steps/mm
                                Endstops endstopsDefinition = new Endstops(false, false);
                                double DefaultTimeout = 20;             //s
                                double timeout = 0;                     //s

                                // A missing or unparsable length or maxfeedrate stays 0.
                                try
                                {
                                    length = Convert.ToDouble(xmlNode.Attributes["length"].Value);
                                }
                                catch (Exception) { }

                                try
                                {
                                    maxfeedrate = Convert.ToDouble(xmlNode.Attributes["maxfeedrate"].Value);
                                }
                                catch (Exception) { }

                                try
                                {
                                    homingfeedrate = Convert.ToDouble(xmlNode.Attributes["homingfeedrate"].Value);
                                }
                                catch (Exception)
                                {
                                    // Homing falls back to the max feedrate already read:
                                    // maxfeedrate="18000" with no homingfeedrate gives 18000, and
                                    // with both absent it is 0.
                                    homingfeedrate = maxfeedrate;
                                }

                                try
                                {
                                    // scale is read when stepspermm is absent or empty. If neither
                                    // is given, the exception leaves stepspermm at 1.
                                    string scaleStr = xmlNode.Attributes["stepspermm"] != null ? xmlNode.Attributes["stepspermm"].Value : "";
                                    if (scaleStr == "")
                                        scaleStr = xmlNode.Attributes["scale"].Value;
                                    stepspermm = Convert.ToDouble(scaleStr);
                                }
                                catch (Exception) { }

                                try
                                {
                                    timeout = Convert.ToDouble(xmlNode.Attributes["timeout"].Value);
                                }
                                catch (Exception)
                                {
                                    // A missing or bad timeout takes 20 s, not the 0 set above.
                                    timeout = DefaultTimeout;
                                }

                                // A missing endstops attribute leaves the axis with Endstops(false, false).
                                string endStopsStr = xmlNode.Attributes["endstops"] != null ? xmlNode.Attributes["endstops"].Value : "";
                                if (endStopsStr != "")
                                {
                                    try
                                    {
                                        // Matched case-insensitively through ToUpper; an unknown
                                        // value is logged and the axis still loads with
                                        // Endstops(false, false).
                                        EndstopsType endType = (EndstopsType)System.Enum.Parse(typeof(EndstopsType), endStopsStr.ToUpper());
                                        endstopsDefinition.EndstopsType = endType;
                                    }
                                    catch (Exception)
                                    {
                                        Base.logger.severe("Unrecognized endstop value " + endStopsStr + " for axis " + axeId.ToString());
                                    }
                                }

                                // These writes run for A and B as well as X, Y and Z, so tool axes
                                // also get lengths, rates and scales.
                                maximum.setAxis(axeId, length);
                                maximumFeedrates.setAxis(axeId, maxfeedrate);
                                homingFeedrates.setAxis(axeId, homingfeedrate);
                                stepsPerMM.setAxis(axeId, stepspermm);
                                timeOut.setAxis(axeId, timeout);
                                // A second axis element with an id already seen makes this Add
                                // throw. The outer catch then logs it as unrecognized, after the
                                // id was already added to axes or toolaxes and its Point5d values
                                // were overwritten.
                                endstops.Add(axeId, endstopsDefinition);
                                // Appends one line per axis, ended by \r\n, for GetAxisInfo; the
                                // endstop part shows the raw attribute text, empty when it is
                                // absent.
                                mAxisInfo += "Axis " + axeId.ToString() + ": Length = " + length + "mm, max feedrate = " + maxfeedrate + " mm/min, homing feedrate = " + homingfeedrate + " mm/min, scale = " + stepspermm + " steps/mm, endstop = " + endStopsStr + "\r\n";
                            }
                            catch (Exception)
                            {
                                Base.logger.severe("Unrecognized axis " + idStr + " found in machine descriptor!");
                            }
                        }
                    }
                    break;
                }
            }
        }

        /**
        * Parses out the tools section of the xml
        */
        private void parseTools()
        {
            // Unlike the geometry loops, this reads every tools node, since there is no break.
            tools.Clear();
            foreach (XmlNode node in xml)
            {
                if (node.Name == "tools")
                {
                    foreach (XmlNode xmlNode in node.ChildNodes)
                    {
                        if (xmlNode.Name == "tool")
                        {
                            ToolModel tool = new ToolModel(xmlNode);
                            // An index of -1 means the tool element gave none, so it takes the
                            // current count: after tools 0 and 1, the next unindexed tool becomes
                            // 2.
                            if (tool.Index == -1)
                            {   // populate missing index #
                                tool.Index = tools.Count;
                            }
                            // Add throws on a repeated index and nothing here catches it. For
                            // example, a tool with index 1 followed by an unindexed tool gives the
                            // second one tools.Count = 1, and the exception leaves loadXML.
                            tools.Add(tool.Index, tool);
                        }
                    }
                }
            }
        }

        /**
         * Parses out the build volume from xml
         */
        private void parseBuildVolume()
        {
            foreach (XmlNode node in xml)
            {
                if (node.Name == "geometry")
                {
                    //parse axes
                    foreach (XmlNode xmlNode in node.ChildNodes)
                    {
                        if (xmlNode.Name == "axis")
                        {
                            // Walks the same first geometry node as parseAxes, but only ids x, y
                            // and z, compared case-insensitively, change the build volume.
                            string idStr = xmlNode.Attributes["id"].Value;
                            try
                            {
                                // Lengths are cut to whole mm, so "250.5" gives 250. A missing
                                // length leaves this axis at 100 mm.
                                int length = 100;                       //mm
                                try
                                {
                                    length = (int)Convert.ToDouble(xmlNode.Attributes["length"].Value);
                                }
                                catch (Exception) { }
                                if (idStr.ToLower() == "x")
                                    buildVolume.setX(length);
                                else if (idStr.ToLower() == "y")
                                    buildVolume.setY(length);
                                else if (idStr.ToLower() == "z")
                                    buildVolume.setZ(length);
                            }
                            catch (Exception)
                            {
                                Base.logger.severe("Unrecognized axis " + idStr + " found in machine descriptor!");
                            }
                        }
                    }
                    break;
                }
            }
            // Rebuilt on every loadXML from whatever build volume results, defaults included.
            mVolumeInfo = "Build Volume: " + buildVolume.toString() + "\r\n";
        }

        /**
         * Gcode processor settings are not used, since gcode processing is done on the host side
         */
        private void parseGCode()
        {
        }

        public List<AxisId> getAvailableAxes()
        {
            // Returns the live list, so callers that change it change the model.
            return axes;
        }

        public List<AxisId> getToolAxes()
        {
            // Also the live list; it is empty unless the descriptor listed A or B.
            return toolaxes;
        }

        public bool hasAxis(AxisId id)
        {
            // Only X, Y and Z are ever in axes, so A and B always give false here.
            return axes.Contains(id);
        }
    
        public Point5d stepsToMM(Point5d steps)
        {
            Point5d returnValue = new Point5d();
            // Uses the same per-axis scales as mmToSteps, and the result is not rounded.
            returnValue.div(steps, stepsPerMM);

            return returnValue;
        }

        public Point5d getStepsPerMM()
        {
            return stepsPerMM;
        }

        public Point5d getAxisLengths()
        {
            return maximum;
        }

        public ToolheadsOffset getToolheadsOffsets()
        {
            return toolheadsOffsets;
        }

        public Point5d mmToSteps(Point5d mm)
        {
            Point5d returnValue = new Point5d();
            returnValue.mul(mm, stepsPerMM);
            // Rounding makes each step count whole.
            returnValue.round();

            return returnValue;
        }

        public Point5d mmToSteps(Point5d mm, Point5d excess)
        {
            Point5d returnValue = new Point5d();
            returnValue.mul(mm, stepsPerMM);
            // Unlike the one-argument overload, excess is added before rounding and is also passed
            // to round.
            returnValue.add(excess);
            returnValue.round(excess);

            return returnValue;
        }

        /**
         * Enable stepper motor drives
         */
        public void enableDrives()
        {
            // Only sets the flag read by areDrivesEnabled; this class sends nothing to the
            // hardware.
            drivesEnabled = true;
        }

        /**
         * Disable stepper motor drives
         */
        public void disableDrives()
        {
            drivesEnabled = false;
        }

        public bool areDrivesEnabled()
        {
            return drivesEnabled;
        }

        public void changeGearRatio(int ratioIndex)
        {
            // Stored without any range check.
            gearRatio = ratioIndex;
        }

        public void selectTool(int index)
        {
            // No check that the index exists in tools; a missing index shows up later, when
            // GetCurrentTool reads the dictionary.
            mCurrentTool = index;
        }

        public int CurrentTool
        {
            get
            {
                return mCurrentTool;
            }
        }

        public ToolModel getTool(int index)
        {
            try
            {
                // A missing key makes the indexer throw KeyNotFoundException, which is logged and
                // turned into null.
                return tools[index];
            }
            catch (Exception)
            {
                Base.logger.severe("Cannot get nonexistent tool (#" + index + ".");
            }
            return null;
        }

        public BuildVolume getBuildVolume()
        {
            return buildVolume;
        }

        public List<ToolModel> getTools()
        {
            List<ToolModel> returnValue = new List<ToolModel>();
            // The tools in the order of their indexes, which may have gaps, such as tools 0 and 2.
            List<int> indexes = new List<int>(tools.Keys);
            // For example, keys 2 and 0 return tool 0 and then tool 2.
            indexes.Sort();
            foreach (int index in indexes)
                returnValue.Add( tools[index]);
            return returnValue;
        }
     
        public Point5d getMaximumFeedrates()
        {
            return maximumFeedrates;
        }

        public Point5d getHomingFeedrates()
        {
            return homingFeedrates;
        }

        public Point5d getTimeOut()
        {
            return timeOut;
        }

        public MachineType getMachineType()
        {
            return machineType;
        }

        public ToolModel GetCurrentTool()
        {
            // A negative current tool gives null. A non-negative one missing from tools throws
            // KeyNotFoundException rather than returning null as getTool does.
            if (mCurrentTool >= 0)
                return tools[mCurrentTool];
            else return null;
        }

        public string GetAxisInfo()
        {
            return mAxisInfo;
        }

        public string GetToolInfo()
        {
            string result = "";
            // Joins each tool's text in dictionary enumeration order, which is not sorted as in
            // getTools.
            foreach (KeyValuePair<int, ToolModel> pair in tools)
            {
                result += pair.Value.GetToolInfo();
            }
            return result;
        }

        public string GetVolumeInfo()
        {
            return mVolumeInfo;
        }

        public string getMachineName()
        {
            return mMachineName;
        }
    }
}
