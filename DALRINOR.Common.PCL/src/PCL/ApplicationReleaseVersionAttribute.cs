using System;
using System.Diagnostics;
using System.Reflection;

namespace DALRINOR.Common.PCL
{
	/// <summary>
	/// This attribute is used to decorate the application
	/// with a release version number.  This is used during
	/// startup to determine if the application is using 
	/// the latest version of the software or not.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	public sealed class ApplicationReleaseVersionAttribute
		: Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ApplicationReleaseVersionAttribute"/> class.
		/// </summary>
		/// <param name="version">The version.</param>
		public ApplicationReleaseVersionAttribute(string version)
			: this(version, string.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ApplicationReleaseVersionAttribute"/> class.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="additionalDescription">The additional description.</param>
		public ApplicationReleaseVersionAttribute(string version, string additionalDescription)
		{
            // Both null and empty are rejected, but with ArgumentNullException.
            if (string.IsNullOrEmpty(version))
            {
                throw new ArgumentNullException("version");
            }

            if (additionalDescription == null)
            {
                // A null description is turned into an empty one, so ToString can always format
                // and trim it.
                additionalDescription = String.Empty;
            }

		    this._AdditionalVersionDescription = additionalDescription;
			// new Version throws on text that is not a valid version, so a bad string fails when
			// the attribute is read.
			this._Version = new Version(version);
		}


		private Version _Version = null;

		public Version Version
		{
			[DebuggerStepThrough]
			get { return this._Version; }
			set
			{
				if(this._Version != value)
				{
					this._Version = value;
				}
			}
		}

		private string _AdditionalVersionDescription = null;

		public string AdditionalVersionDescription
		{
			[DebuggerStepThrough]
			get { return this._AdditionalVersionDescription; }
			set
			{
				if(this._AdditionalVersionDescription != value)
				{
					this._AdditionalVersionDescription = value;
				}
			}
		}

		#region Operator Overloads

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="System.Object"/>.</param>
		/// <returns>
		/// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as ApplicationReleaseVersionAttribute);
		}

		/// <summary>
		/// Equalses the specified other.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns></returns>
		public bool Equals(ApplicationReleaseVersionAttribute other)
		{
			// Equality is decided by the Version and the additional description.
			if((object)other != null)
			{
				return this._Version == other._Version
					&& this._AdditionalVersionDescription == other._AdditionalVersionDescription;
			}

			return false;
		}

		/// <summary>
		/// Implements the operator ==.
		/// </summary>
		/// <param name="lhs">The LHS.</param>
		/// <param name="rhs">The RHS.</param>
		/// <returns>The result of the operator.</returns>
		[DebuggerStepThrough]
		public static bool operator ==(ApplicationReleaseVersionAttribute lhs, ApplicationReleaseVersionAttribute rhs)
		{
			// The casts to object avoid calling this operator again and recursing.
			if((object)lhs == null)
			{
				return ((object)rhs == null);
			}

			return lhs.Equals(rhs);
		}

		/// <summary>
		/// Implements the operator !=.
		/// </summary>
		/// <param name="lhs">The LHS.</param>
		/// <param name="rhs">The RHS.</param>
		/// <returns>The result of the operator.</returns>
		[DebuggerStepThrough]
		public static bool operator !=(ApplicationReleaseVersionAttribute lhs, ApplicationReleaseVersionAttribute rhs)
		{
			return (!(lhs == rhs));
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>A hash code for the current <see cref="T:System.Object"/>.</returns>
		[DebuggerStepThrough]
		public override int GetHashCode()
		{
			// This hash comes from the base class and may not follow the fields Equals compares,
			// so equal attributes can hash differently.
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		[DebuggerStepThrough]
		public override string ToString()
		{
			// Trim removes the trailing space left when the description is empty.
			return string.Format("{0} {1}", this._Version.ToString(), this._AdditionalVersionDescription).Trim();
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <param name="fieldCount">The field count.</param>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		[DebuggerStepThrough]
		public string ToString(int fieldCount)
		{
			string result = string.Empty;

			// Any fieldCount other than 1 to 4 leaves result empty, and only the description is
			// returned.
			switch(fieldCount)
			{
				case 1:
					result = this._Version.Major.ToString();
					break;

				case 2:
					result = string.Format("{0}.{1}", this._Version.Major, this._Version.Minor);
					break;

				case 3:
					// With a two-part version, Build is -1, so this prints "1.2.-1".
					result = string.Format("{0}.{1}.{2}", this._Version.Major, this._Version.Minor, this._Version.Build);
					break;

				case 4:
					// Version.ToString prints only the parts that were set, so this may show fewer
					// than four fields.
					result = this._Version.ToString();
					break;
			}

			return string.Format("{0} {1}", result, this._AdditionalVersionDescription).Trim();
		}

		#endregion Operator Overloads
	}
}
