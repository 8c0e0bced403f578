/*
 * Holds one boolean flag per named attribute and lets callers read a flag back either through its
 * property or by passing the attribute's name as a string. The constructor sets all fifteen flags
 * at once from positional arguments, and each setter can later change one flag.
 * GetAttributeReadOnlyValue maps a name to the matching property through a string switch, so it
 * always returns the latest value set. Any name outside the fifteen keys yields false.
 */
namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAPropertyAttributeReadOnlyConfig
    {
        /// <summary>
        /// Each backing field below is a plain bool, read and written by its property with no
        /// checks or side effects.
        /// </summary>
        private bool _BlendingMethod;
        public bool BlendingMethod
        {
            get
            {
                return _BlendingMethod;
            }
            set
            {
                _BlendingMethod = value;
            }
        }

        private bool _RangeType;
        public bool RangeType
        {
            get
            {
                return _RangeType;
            }
            set
            {
                _RangeType = value;
            }
        }

        private bool _RangeMin;
        public bool RangeMin
        {
            get
            {
                return _RangeMin;
            }
            set
            {
                _RangeMin = value;
            }
        }

        private bool _RangeMax;
        public bool RangeMax
        {
            get
            {
                return _RangeMax;
            }
            set
            {
                _RangeMax = value;
            }
        }

        private bool _LowerLimit;
        public bool LowerLimit
        {
            get
            {
                return _LowerLimit;
            }
            set
            {
                _LowerLimit = value;
            }
        }

        private bool _UpperLimit;
        public bool UpperLimit
        {
            get
            {
                return _UpperLimit;
            }
            set
            {
                _UpperLimit = value;
            }
        }

        private bool _Gradient;
        public bool Gradient
        {
            get
            {
                return _Gradient;
            }
            set
            {
                _Gradient = value;
            }
        }

        /// <summary>
        /// The property is spelled InterExterp, but GetAttributeReadOnlyValue reaches it only
        /// through the key "InterpExterp"; passing "InterExterp" as a name returns false.
        /// </summary>
        private bool _InterExterp;

        public bool InterExterp
        {
            get
            {
                return _InterExterp;
            }
            set
            {
                _InterExterp = value;
            }
        }

        private bool _FixAboveRange;

        public bool FixAboveRange
        {
            get
            {
                return _FixAboveRange;
            }
            set
            {
                _FixAboveRange = value;
            }
        }

        private bool _FixBelowRange;

        public bool FixBelowRange
        {
            get
            {
                return _FixBelowRange;
            }
            set
            {
                _FixBelowRange = value;
            }
        }

        private bool _EstimationMethod;

        public bool EstimationMethod
        {
            get
            {
                return _EstimationMethod;
            }
            set
            {
                _EstimationMethod = value;
            }
        }

        private bool _Alpha;

        public bool Alpha
        {
            get
            {
                return _Alpha;
            }
            set
            {
                _Alpha = value;
            }
        }

        private bool _Beta;


        public bool Beta
        {
            get
            {
                return _Beta;
            }
            set
            {
                _Beta = value;
            }
        }

        private bool _PIMSTag;

        public bool PIMSTag
        {
            get
            {
                return _PIMSTag;
            }
            set
            {
                _PIMSTag = value;
            }
        }

        private bool _Adjustable;
        public bool Adjustable
        {
            get
            {
                return _Adjustable;
            }
            set
            {
                _Adjustable = value;
            }
        }

        /// <summary>
        /// Arguments are positional and all bool, so swapping two still compiles; the order follows
        /// the property order above, e.g. the eighth argument sets InterExterp and the fifteenth
        /// sets Adjustable.
        /// </summary>
        public VALVARIAPropertyAttributeReadOnlyConfig(bool bBlendMethod, bool bRangeType, bool bRangeMin, bool bRangeMax, bool bLowLimit, bool bUpLimit, bool bGradient, bool bInterpExterp, bool bFixAboveRange, bool bFixBelowRange, bool bEstimationMethod, bool bAlpha, bool bBeta, bool bPimstag, bool bAdjustable)
        {
            // Assigns through the setters, so construction takes the same path as any later
            // property change.
            BlendingMethod = bBlendMethod;
            RangeType = bRangeType;
            RangeMin = bRangeMin;
            RangeMax = bRangeMax;
            LowerLimit = bLowLimit;
            UpperLimit = bUpLimit;
            Gradient = bGradient;
            InterExterp = bInterpExterp;
            FixAboveRange = bFixAboveRange;
            FixBelowRange = bFixBelowRange;
            EstimationMethod = bEstimationMethod;
            Alpha = bAlpha;
            Beta = bBeta;
            PIMSTag = bPimstag;
            Adjustable = bAdjustable;
        }

        /// <summary>
        /// Returns the current value of the property named by attributeName, so a flag changed
        /// through its setter after construction is seen here.
        /// </summary>
        public bool GetAttributeReadOnlyValue(string attributeName)
        {
            // Matching is exact and case-sensitive: "rangemin" or " RangeMin" matches no case, and
            // a null name also falls through to the final return.
            switch (attributeName)
            {
                case "BlendingMethod":
                    return BlendingMethod;
                case "RangeType":
                    return RangeType;
                case "RangeMin":
                    return RangeMin;
                case "RangeMax":
                    return RangeMax;
                case "LowerLimit":
                    return LowerLimit;
                case "UpperLimit":
                    return UpperLimit;
                case "Gradient":
                    return Gradient;
                // This key differs from the property name InterExterp; callers must use this
                // spelling.
                case "InterpExterp":
                    return InterExterp;
                case "FixAboveRange":
                    return FixAboveRange;
                case "FixBelowRange":
                    return FixBelowRange;
                case "EstimationMethod":
                    return EstimationMethod;
                case "Alpha":
                    return Alpha;
                case "Beta":
                    return Beta;
                case "PIMSTag":
                    return PIMSTag;
                case "Adjustable":
                    return Adjustable;
            }
            // Unknown, misspelled or null names end here, so a false result can mean either that
            // the flag is false or that the name was not recognised.
            return false;
        }
    }
}
