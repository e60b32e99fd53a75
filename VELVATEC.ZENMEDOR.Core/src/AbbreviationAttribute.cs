/*
 * Attribute that holds one abbreviation string, given when it is applied and read back through
 * Abbreviation; it can go on any target, once per target, and is not inherited.
 */
using System;

namespace VELVATEC.ZENMEDOR.Core
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    public sealed class AbbreviationAttribute : Attribute
    {
        #region Private properties

        private readonly string _Abbreviation;
        
        #endregion

        #region Constructors

        public AbbreviationAttribute(string abbreviation)
        {
            _Abbreviation = abbreviation;
        }
        
        #endregion

        #region Properties

        public string Abbreviation
        {
            get { return _Abbreviation; }
        }

        #endregion
    }
}
