using System;
using Library = ELTENOR.Library;
using PSP = ELTENOR.Platform.PlatformTrace;
using Sample = ELTENOR.Sample;

namespace ELTENOR.KistlerProvider
{

    /// <summary>
    /// Container class for all the sampled arrays - with constructor to decode the sample COM array format
    /// </summary>
    internal class KistlerSamples
    {

        #region Private Constants

        /// <summary>
        /// The minimum vertical force required before we zero centre of pressure readings.
        ///  </summary>
        private const double MIN_COP_FZ = 20;

        #endregion


        #region Public Properties

        /// <summary>
        /// The collection of translated force samples.
        /// </summary>
        public Sample.Force[] Forces;

        /// <summary>
        /// The collection of translated force picoforce component samples.
        /// </summary>
        public Sample.ForceComponents[] Components;

        /// <summary>
        /// The collection of translated custom force component samples.
        /// </summary>
        public KistlerCustomComponents[] CustomComponents;

        #endregion


        #region Static constructors

        /// <summary>
        /// Tests whether an array has the specified bounds.
        /// </summary>
        private static bool CheckArrayBounds(Array array, int lowerBound, int upperBound)
        {
            // A null array counts as a missing channel. The bounds must match the Fz bounds
            // exactly, so a channel of another length is skipped instead of being read out of
            // range.
            return array is null ? false : array.GetLowerBound(0) == lowerBound && array.GetUpperBound(0) == upperBound;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// This constructor calls the interface methods and extracts the accurate data into relevant arrays.
        /// </summary>
        public static KistlerSamples DecodeData(DataServerLib.IKistlerPlate plate, int scanStart, int scanEnd, bool includeCustomComponents,
                                                       bool zeroNoLoadCOP, bool invertCOPx, bool invertCOPy, Sample.Force zeroForce = null, Sample.ForceComponents zeroComponents = null)
        {
            // All failures here return null rather than throwing, so callers must treat null as
            // "no samples for this scan range".
            if (plate is null)
            {
                return null;
            }
            // Fz is the reference channel. Its bounds set the sample count and indexing for every
            // other array, including the component and custom arrays read below.
            _ForceArrays forceArrays = _ForceArrays.FromPlate(plate, scanStart, scanEnd);
            if (forceArrays is null)
            {
                PSP.Source.TraceError(string.Format("KistlerPlatformProvider.DecodeData null forces for scan {0} to {1}", scanStart, scanEnd));
                return null;
            }

            //Create class instance and assign force samples
            KistlerSamples samples = new KistlerSamples();
            // ToForces can return null on a bounds error. Components are still read in that case,
            // because they take only the bounds and not the force samples.
            samples.Forces = forceArrays.ToForces(zeroForce, zeroNoLoadCOP, invertCOPx, invertCOPy);

            //Assign force component samples
            _ComponentArrays componentArrays = _ComponentArrays.FromPlate(plate, scanStart, scanEnd);
            // Components are indexed by the force bounds, not their own. Any component array whose
            // bounds differ is left as NaN in each sample.
            samples.Components = componentArrays == null ? null : componentArrays.ToForceComponents(forceArrays.LowerBound, forceArrays.UpperBound, zeroComponents);

            // Custom components are built from the finished force samples, so they carry the same
            // zeroing, axis flips and no-load COP zeroing as Forces.
            if (includeCustomComponents)
            {
                //Assign custom components
                _CustomArrays customArrays = _CustomArrays.FromPlate(plate, scanStart, scanEnd);
                // The force samples must have one entry per scan in the bounds, or
                // ToCustomComponents logs an error and returns null.
                samples.CustomComponents = customArrays == null ? null : customArrays.ToCustomComponents(forceArrays.LowerBound, forceArrays.UpperBound, samples.Forces);
            }
            return samples;
        }
        #endregion


        #region Private force arrays class

        /// <summary>
        /// Internal container of force COM arrays - with some simple constructors
        /// </summary>
        private class _ForceArrays
        {
            /// <summary>
            /// The vertical force samples
            /// </summary>
            private Array Fz;

            /// <summary>
            /// The horzontal force samples along x axis
            /// </summary>
            private Array Fx;

            /// <summary>
            /// The horzontal force samples along y axis
            /// </summary>
            private Array Fy;

            /// <summary>
            /// The centre of pressure samples along x axis
            /// </summary>
            private Array COPx;

            /// <summary>
            /// The centre of pressure samples along y axis
            /// </summary>
            private Array COPy;

            #region Private Properties

            /// <summary>
            /// The lower bound of the arrays
            /// </summary>
            public int LowerBound => Fz is null ? -1 : Fz.GetLowerBound(0);

            /// <summary>
            /// The upper bound of the arrays
            /// </summary>
            public int UpperBound => Fz is null ? -1 : Fz.GetUpperBound(0);

            #endregion

            #region Static Constructors

            /// <summary>
            /// Extracts force samples from 1401 plate.
            /// </summary>
            /// <param name="plate">The force plate whose forces we are reading</param>
            public static _ForceArrays FromPlate(DataServerLib.IKistlerPlate plate, int scanStart, int scanEnd)
            {
                if (plate is null)
                {
                    return null;
                }
                _ForceArrays arrays = null;
                // Any COM failure on any channel discards all five arrays. A partial set is never
                // returned.
                try
                {
                    arrays = new _ForceArrays
                    {
                        Fz = plate.arrFz(scanStart, scanEnd),
                        Fx = plate.arrFx(scanStart, scanEnd),
                        Fy = plate.arrFy(scanStart, scanEnd),
                        COPx = plate.arrAx(scanStart, scanEnd),
                        COPy = plate.arrAy(scanStart, scanEnd)
                    };
                }
                catch (Exception error)
                {
                    PSP.Source.TraceError("KistlerPlatformProvider._ForceArrays.FromPlate exception - " + Library.ExceptionExtensions.DetailedMessage(error));
                    return null;
                }
                return arrays;
            }


            #endregion

            #region Public Methods

            /// <summary>
            /// Translates these 1401 array format force samples into a managed array of force samples with the requested sign and zeroing modifications.
            /// </summary>
            public Sample.Force[] ToForces(Sample.Force zeroForce, bool zeroNoLoadCOP, bool invertCOPx, bool invertCOPy)
            {
                //Get bounds
                int lowerBound = LowerBound;
                int upperBound = UpperBound;
                // Inclusive bounds. For example, bounds 0 to 99 give 100 samples.
                int sampleCount = upperBound - lowerBound + 1;
                // Negative bounds come from a missing Fz, which makes LowerBound and UpperBound
                // -1.
                if (lowerBound < 0 || upperBound < 0 || sampleCount < 0)
                {
                    PSP.Source.TraceError(string.Format("KistlerPlatformProvider._ForceArrays.ToForces - sample bounds error exception {0} to {1}", lowerBound, upperBound));
                    return null;
                }

                //Check array bounds
                bool hasFx = CheckArrayBounds(Fx, lowerBound, upperBound);
                bool hasFy = CheckArrayBounds(Fy, lowerBound, upperBound);
                bool hasCOPx = CheckArrayBounds(COPx, lowerBound, upperBound);
                bool hasCOPy = CheckArrayBounds(COPy, lowerBound, upperBound);

                //Collect forces
                Sample.Force[] forces = new Sample.Force[sampleCount];
                for (int offset = 0; offset < sampleCount; offset++)
                {
                    int index = lowerBound + offset;
                    // Fz is always present once the bounds check passes. Missing Fx, Fy or COP
                    // channels stay NaN, so they can be told apart from a real zero reading.
                    Sample.Force force = new Sample.Force(0.0, double.NaN, double.NaN, double.NaN, double.NaN)
                    {
                        Fz = (float)Fz.GetValue(index)
                    };
                    if (hasFx)
                    {
                        force.Fx = (float)Fx.GetValue(index);
                    }

                    if (hasFy)
                    {
                        force.Fy = (float)Fy.GetValue(index);
                    }

                    if (hasCOPx)
                    {
                        //Note: x axis inverted for the centre of pressure - no idea why, it just is
                        force.COPx = -(float)COPx.GetValue(index);
                        // The caller's flip is applied on top of the fixed negation. A raw 0.05
                        // becomes -0.05, and with invertCOPx it becomes 0.05 again.
                        if (invertCOPx)
                        {
                            force.COPx = -force.COPx;
                        }
                    }

                    if (hasCOPy)
                    {
                        force.COPy = (float)COPy.GetValue(index);
                        if (invertCOPy)
                        {
                            force.COPy = -force.COPy;
                        }
                    }

                    //Zero this force by subtracting the zero force - if we have one
                    if (zeroForce !=null)
                    {
                        // The zero offset is subtracted after the COP sign changes, so any COP
                        // values it holds are applied to the already sign-adjusted sample.
                        force -= zeroForce;
                    }

                    //Zero the COP if requested and the force is too low
                    if (zeroNoLoadCOP && force.Fz < MIN_COP_FZ)
                    {
                        // Only channels that were read are zeroed, so a missing COP stays NaN
                        // rather than becoming 0.
                        if (hasCOPx)
                        {
                            force.COPx = 0.0;
                        }

                        if (hasCOPy)
                        {
                            force.COPy = 0.0;
                        }
                    }
                    forces[offset] = force;
                }
                return forces;
            }

            #endregion
        }

        #endregion


        #region Private force component arrays class

        /// <summary>
        /// Internal container of force COM arrays - with some simple constructors
        /// </summary>
        private class _ComponentArrays
        {
            private Array Fz1;

            private Array Fz2;

            private Array Fz3;

            private Array Fz4;

            private Array Fx12;

            private Array Fx34;

            private Array Fy14;

            private Array Fy23;

            #region Static Constructors

            /// <summary>
            /// Extracts force samples from 1401 Plate.
            /// </summary>
            /// <param name="plate">The force plate whose force components we are reading</param>
            public static _ComponentArrays FromPlate(DataServerLib.IKistlerPlate plate, int scanStart, int scanEnd)
            {
                if (plate is null)
                {
                    return null;
                }
                _ComponentArrays arrays = null;
                // As with the force arrays, one failing channel discards all eight.
                try
                {
                    arrays = new _ComponentArrays
                    {
                        Fz1 = plate.arrFz1(scanStart, scanEnd),
                        Fz2 = plate.arrFz2(scanStart, scanEnd),
                        Fz3 = plate.arrFz3(scanStart, scanEnd),
                        Fz4 = plate.arrFz4(scanStart, scanEnd),
                        Fx12 = plate.arrFx12(scanStart, scanEnd),
                        Fx34 = plate.arrFx34(scanStart, scanEnd),
                        Fy14 = plate.arrFy14(scanStart, scanEnd),
                        Fy23 = plate.arrFy23(scanStart, scanEnd)
                    };
                }
                catch (Exception error)
                {
                    PSP.Source.TraceError("KistlerPlatformProvider._ComponentArrays.FromPlate exception - " + Library.ExceptionExtensions.DetailedMessage(error));
                    return null;
                }
                return arrays;
            }
            #endregion

            #region Public Methods

            /// <summary>
            /// Translates these 1401 array format force samples into a managed array of picoforce force samples with the requested zeroing applied.
            /// </summary>
            public Sample.ForceComponents[] ToForceComponents(int lowerBound, int upperBound, Sample.ForceComponents forceComponents)
            {
                //Get bounds
                int sampleCount = upperBound - lowerBound + 1;
                // Bounds come from the Fz force channel, so a missing Fz logs an error here too
                // and returns null.
                if (lowerBound < 0 || upperBound < 0 || sampleCount < 0)
                {
                    PSP.Source.TraceError(string.Format("KistlerPlatformProvider._ForceArrays.ToForceComponents - sample bounds error exception {0} to {1}", lowerBound, upperBound));
                    return null;
                }

                //Check array bounds
                bool hasFz1 = CheckArrayBounds(Fz1, lowerBound, upperBound);
                bool hasFz2 = CheckArrayBounds(Fz2, lowerBound, upperBound);
                bool hasFz3 = CheckArrayBounds(Fz3, lowerBound, upperBound);
                bool hasFz4 = CheckArrayBounds(Fz4, lowerBound, upperBound);
                bool hasFx12 = CheckArrayBounds(Fx12, lowerBound, upperBound);
                bool hasFx34 = CheckArrayBounds(Fx34, lowerBound, upperBound);
                bool hasFy14 = CheckArrayBounds(Fy14, lowerBound, upperBound);
                bool hasFy23 = CheckArrayBounds(Fy23, lowerBound, upperBound);

                //Collect force components
                Sample.ForceComponents[] components = new Sample.ForceComponents[sampleCount];
                for (int offset = 0; offset < sampleCount; offset++)
                {
                    int index = lowerBound + offset;
                    // Channels that are missing or sized differently remain NaN in every sample.
                    Sample.ForceComponents component = new Sample.ForceComponents(double.NaN, double.NaN, double.NaN, double.NaN);
                    if (hasFz1)
                    {
                        component.Fz1 = (float)Fz1.GetValue(index);
                    }

                    if (hasFz2)
                    {
                        component.Fz2 = (float)Fz2.GetValue(index);
                    }

                    if (hasFz3)
                    {
                        component.Fz3 = (float)Fz3.GetValue(index);
                    }

                    if (hasFz4)
                    {
                        component.Fz4 = (float)Fz4.GetValue(index);
                    }

                    if (hasFx12)
                    {
                        component.Fx12 = (float)Fx12.GetValue(index);
                    }

                    if (hasFx34)
                    {
                        component.Fx34 = (float)Fx34.GetValue(index);
                    }

                    if (hasFy14)
                    {
                        component.Fy14 = (float)Fy14.GetValue(index);
                    }

                    if (hasFy23)
                    {
                        component.Fy23 = (float)Fy23.GetValue(index);
                    }

                    //Zero this component by subtracting the zero offset - if we have one
                    if (forceComponents != null)
                    {
                        component -= forceComponents;
                    }
                    components[offset] = component;
                }
                return components;
            }

            #endregion
        }

        #endregion


        #region Private custom component arrays class

        /// <summary>
        /// Internal container of force COM arrays - with some simple constructors
        /// </summary>
        private class _CustomArrays
        {
            private Array Mx;

            private Array My;

            private Array Mz;

            private Array Tz;

            private Array Ft;

            private Array COFx;

            private Array COFy;

            private Array COFxy;

            #region Static Constructors

            /// <summary>
            /// Extracts custom samples from 1401 Plate.
            /// </summary>
            /// <param name="plate">The force plate whose force components we are reading</param>
            public static _CustomArrays FromPlate(DataServerLib.IKistlerPlate plate, int scanStart, int scanEnd)
            {
                if (plate is null)
                {
                    return null;
                }
                _CustomArrays arrays = null;
                // One failing channel discards all eight custom arrays.
                try
                {
                    arrays = new _CustomArrays
                    {
                        Mx = plate.arrMx(scanStart, scanEnd),
                        My = plate.arrMy(scanStart, scanEnd),
                        Mz = plate.arrMz(scanStart, scanEnd),
                        Tz = plate.arrTz(scanStart, scanEnd),
                        Ft = plate.arrFt(scanStart, scanEnd),
                        COFx = plate.arrCOFx(scanStart, scanEnd),
                        COFy = plate.arrCOFy(scanStart, scanEnd),
                        COFxy = plate.arrCOFxy(scanStart, scanEnd)
                    };
                }
                catch (Exception error)
                {
                    PSP.Source.TraceError("KistlerPlatformProvider._CustomArrays.FromPlate exception - " + Library.ExceptionExtensions.DetailedMessage(error));
                    return null;
                }
                return arrays;
            }
            #endregion

            #region Public Methods

            /// <summary>
            /// Translates these 1401 array format force samples into a managed array of picoforce force samples with the requested zeroing applied.
            /// </summary>
            public KistlerCustomComponents[] ToCustomComponents(int lowerBound, int upperBound, Sample.Force[] forces)
            {
                //Get bounds
                int sampleCount = upperBound - lowerBound + 1;
                // The custom samples are paired index for index with the force samples, so their
                // counts must agree.
                if (lowerBound < 0 || upperBound < 0 || sampleCount < 0 || sampleCount != forces.Length)
                {
                    PSP.Source.TraceError(string.Format("KistlerPlatformProvider._ForceArrays.ToCustomComponents - sample bounds error exception {0} to {1}", lowerBound, upperBound));
                    return null;
                }

                //Check array bounds
                bool hasMx = CheckArrayBounds(Mx, lowerBound, upperBound);
                bool hasMy = CheckArrayBounds(My, lowerBound, upperBound);
                bool hasMz = CheckArrayBounds(Mz, lowerBound, upperBound);
                bool hasTz = CheckArrayBounds(Tz, lowerBound, upperBound);
                bool hasFt = CheckArrayBounds(Ft, lowerBound, upperBound);
                bool hasCOFx = CheckArrayBounds(COFx, lowerBound, upperBound);
                bool hasCOFy = CheckArrayBounds(COFy, lowerBound, upperBound);
                bool hasCOFxy = CheckArrayBounds(COFxy, lowerBound, upperBound);

                //Collect custom components
                KistlerCustomComponents[] components = new KistlerCustomComponents[sampleCount];
                for (int offset = 0; offset < sampleCount; offset++)
                {
                    int index = lowerBound + offset;
                    // Unlike forces and components, a missing custom channel defaults to 0, not
                    // NaN, so absence cannot be told apart from a zero reading.
                    float mX = hasMx ? (float)Mx.GetValue(index) : 0;
                    float mY = hasMy ? (float)My.GetValue(index) : 0;
                    float mZ = hasMz ? (float)Mz.GetValue(index) : 0;
                    float tZ = hasTz ? (float)Tz.GetValue(index) : 0;
                    float ft = hasFt ? (float)Ft.GetValue(index) : 0;
                    float cOFx = hasCOFx ? (float)COFx.GetValue(index) : 0;
                    float cOFy = hasCOFy ? (float)COFy.GetValue(index) : 0;
                    float cOFxy = hasCOFxy ? (float)COFxy.GetValue(index) : 0;

                    // Force and COP values come from the processed force samples, not from the raw
                    // plate arrays.
                    components[offset] = new KistlerCustomComponents(forces[offset].Fz, forces[offset].Fx, forces[offset].Fy, forces[offset].COPx, forces[offset].COPy,
                                                                            mX, mY, mZ, tZ, ft, cOFx, cOFy, cOFxy);
                }
                return components;
            }
            #endregion
        }

        #endregion
    }

}
