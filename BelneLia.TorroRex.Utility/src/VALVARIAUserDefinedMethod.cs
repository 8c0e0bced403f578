/*
 * Describes a named user-defined method: its formula text and the independent properties that
 * formula uses. The literal formula "1*CurveFitData" marks a method that is not a formula. For
 * that formula IsFormular reads false and the property list reads as empty, and setting IsFormular
 * to false writes that literal. One constructor builds the list by parsing the keys of a
 * MethodData dictionary through VALVARIAUtility.GetIndependentPropertyDetailInfo, while another
 * takes a ready list.
 */
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    [Serializable]
    public class VALVARIAUserDefinedMethod
    {
        private string _MethodName = string.Empty;
        public string MethodName
        {
            get { return _MethodName; }
            set { _MethodName = value; }
        }

        private string _MethodFormula = string.Empty;
        public string MethodFormula
        {
            get { return _MethodFormula; }
            set { _MethodFormula = value; }
        }

        private List<VALVARIAFormulaIndependentProperty> _MethodIndependentPropLst = new List<VALVARIAFormulaIndependentProperty>();
        public List<VALVARIAFormulaIndependentProperty> MethodIndependentPropLst
        {
            get 
            {
                // For the curve-fit formula, every read returns a new empty list, so items added
                // to it are discarded. The stored list is kept and appears again once the formula
                // changes.
                if(string.Equals(MethodFormula, "1*CurveFitData"))
                {
                    return new List<VALVARIAFormulaIndependentProperty>();             
                }
                return _MethodIndependentPropLst; 
            }
            set { _MethodIndependentPropLst = value; }
        }

        public bool IsFormular
        {
            get
            {
                if (string.Equals(MethodFormula, "1*CurveFitData"))
                {
                    return false;
                }
                return true;
            }
            set 
            {
                // Setting true does nothing. Any formula other than the curve-fit literal,
                // including an empty one, reads as true.
                if(!value)
                {
                    MethodFormula = "1*CurveFitData";
                }
            }
        }

        public VALVARIAUserDefinedMethod()
        {
        }

        public VALVARIAUserDefinedMethod(string method, string methodFormula, MethodData md)
        {
            this.MethodName = method;
            this.MethodFormula = methodFormula;
            // When md.IsFormular is false, this replaces methodFormula with the curve-fit literal.
            // The adds below then go to lists the getter throws away, so no properties are kept.
            this.IsFormular = md.IsFormular;
            foreach (var prop in md.IndependentPropertyDic.Keys)
            {
                int left = prop.IndexOf('(');
                int right = prop.IndexOf(')');

                // A key is parsed only if it has a '(' after its first character and also contains
                // a ')'; other keys are skipped. Example: "#Density(15)" gives left 8 and right
                // 11, the level "15", and passes "Density:15" because the first character is
                // dropped.
                if (left > 0 && right > 0)
                {
                    string paraLevel = prop.Substring(left + 1, right - left - 1);
                    string propName, propUnit, propMethod;
                    string paraVal, paraUnit, ibp, fbp, cutUnit;

                    VALVARIAUtility.GetIndependentPropertyDetailInfo(
                        prop.Substring(1, left - 1) + ":" + paraLevel,
                        out propName,
                        out propUnit,
                        out paraVal,
                        out paraUnit,
                        out propMethod,
                        out ibp,
                        out fbp,
                        out cutUnit
                        );
                    VALVARIAFormulaIndependentProperty formulaProp =
                        new VALVARIAFormulaIndependentProperty(
                            propName,
                            propUnit,
                            paraVal,
                            paraUnit,
                            propMethod,
                            ibp,
                            fbp,
                            cutUnit
                        );
                    MethodIndependentPropLst.Add(formulaProp);
                }
            }
        }

        public VALVARIAUserDefinedMethod(string method, string methodFormula, List<VALVARIAFormulaIndependentProperty> independentProp)
        {
            this.MethodName = method;
            this.MethodFormula = methodFormula;
            // Stores the caller's list itself rather than a copy. IsFormular here follows only
            // from methodFormula.
            this.MethodIndependentPropLst = independentProp;
        }
    }
}
