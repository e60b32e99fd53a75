using System;

namespace DALRINOR.Common.Extensions.PCL
{
    public static class NumericExtensions
    {
        #region Format Measurements Extensions

        /// <summary>
        /// Converts the specified ushort into a file size, formatted as
        /// a friendly (It's vB baby!) string.  
        /// 
        /// 1073741824 	= 1 Gb
        /// 1048576 	= 1 Mb
        /// 1024		= 1 Kb
        /// 1 number	= bytes
        /// 
        /// Rounds to 2 decimals regardless of the size.
        /// </summary>
        /// <param name="source">The ushort to be formatted.</param>
        /// <returns>A string containing the formatted file size.</returns>
        public static string ToFileSizeString(this ushort source)
        {
            // Unsigned values are widened to ulong and then go through the double overload.
            return ToFileSizeString(Convert.ToUInt64(source));
        }

        /// <summary>
        /// Converts the specified uint into a file size, formatted as
        /// a friendly (It's vB baby!) string.  
        /// 
        /// 1073741824 	= 1 Gb
        /// 1048576 	= 1 Mb
        /// 1024		= 1 Kb
        /// 1 number	= bytes
        /// 
        /// Rounds to 2 decimals regardless of the size.
        /// </summary>
        /// <param name="source">The uint to be formatted.</param>
        /// <returns>A string containing the formatted file size.</returns>
        public static string ToFileSizeString(this uint source)
        {
            return ToFileSizeString(Convert.ToUInt64(source));
        }

        /// <summary>
        /// Converts the specified ulong into a file size, formatted as
        /// a friendly (It's vB baby!) string.  
        /// 
        /// 1073741824 	= 1 Gb
        /// 1048576 	= 1 Mb
        /// 1024		= 1 Kb
        /// 1 number	= bytes
        /// 
        /// Rounds to 2 decimals regardless of the size.
        /// </summary>
        /// <param name="source">The ulong to be formatted.</param>
        /// <returns>A string containing the formatted file size.</returns>
        public static string ToFileSizeString(this ulong source)
        {
            double dblSource = Convert.ToDouble(source);
            return ToFileSizeString(dblSource);
        }

        /// <summary>
        /// Converts the specified short into a file size, formatted as
        /// a friendly (It's vB baby!) string.  
        /// 
        /// 1073741824 	= 1 Gb
        /// 1048576 	= 1 Mb
        /// 1024		= 1 Kb
        /// 1 number	= bytes
        /// 
        /// Rounds to 2 decimals regardless of the size.
        /// </summary>
        /// <param name="source">The short to be formatted.</param>
        /// <returns>A string containing the formatted file size.</returns>
        public static string ToFileSizeString(this short source)
        {
            // Signed values go through the long overload; a negative size falls through to the
            // "Bytes" branch.
            return ToFileSizeString(Convert.ToInt64(source));
        }

        /// <summary>
        /// Converts the specified int into a file size, formatted as
        /// a friendly (It's vB baby!) string.  
        /// 
        /// 1073741824 	= 1 Gb
        /// 1048576 	= 1 Mb
        /// 1024		= 1 Kb
        /// 1 number	= bytes
        /// 
        /// Rounds to 2 decimals regardless of the size.
        /// </summary>
        /// <param name="source">The int to be formatted.</param>
        /// <returns>A string containing the formatted file size.</returns>
        public static string ToFileSizeString(this int source)
        {
            return ToFileSizeString(Convert.ToInt64(source));
        }

        /// <summary>
        /// Converts the specified long into a file size, formatted as
        /// a friendly (It's vB baby!) string.  
        /// 
        /// 1073741824 	= 1 Gb
        /// 1048576 	= 1 Mb
        /// 1024		= 1 Kb
        /// 1 number	= bytes
        /// 
        /// Rounds to 2 decimals regardless of the size.
        /// </summary>
        /// <param name="source">The long to be formatted.</param>
        /// <returns>A string containing the formatted file size.</returns>
        public static string ToFileSizeString(this long source)
        {
            double dbSource = Convert.ToDouble(source);
            return ToFileSizeString(dbSource);
        }

        /// <summary>
        /// Converts the specified double into a file size, formatted as
        /// a friendly (It's vB baby!) string.  
        /// 
        /// 1073741824 	= 1 Gb
        /// 1048576 	= 1 Mb
        /// 1024		= 1 Kb
        /// 1 number	= bytes
        /// 
        /// Rounds to 2 decimals regardless of the size.
        /// </summary>
        /// <param name="bytes">The double to be formatted.</param>
        /// <returns>A string containing the formatted file size.</returns>
        public static string ToFileSizeString(this double bytes)
        {
            // The units are powers of 1024: 1,572,864 bytes gives 1.5 MB.
            if (bytes >= Math.Pow(1024, 3))
            {
                // Rounding happens before the unit is added, so 1023.999 KB can show as "1024 KB".
                return (Math.Round(bytes/Math.Pow(1024, 3), 2) + " GB");
            }
            if (bytes >= Math.Pow(1024, 2))
            {
                return (Math.Round(bytes/Math.Pow(1024, 2), 2) + " MB");
            }
            if (bytes >= 1024)
            {
                return (Math.Round(bytes/1024, 2) + " KB");
            }
            // Sizes under 1024 are not rounded, so a fractional double shows its full digits.
            return (bytes + " Bytes");
        }

        #endregion Format Measurements Extensions
    }
}
