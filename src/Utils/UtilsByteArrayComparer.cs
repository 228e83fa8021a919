using System.Collections.Generic;

namespace Vector.Conversions.Utils
{
	/// <summary>
	/// This class is used to compare byte arrays, e.g. for interval checks
	/// </summary>
	public class ByteArrayComparer : IComparer<byte[]>
	{
		/// <summary>
		/// This implementation is made for vector conversions, taking into account that filling is in the left and has always the leading zero
		/// </summary>
		public int Compare(byte[] x, byte[] y)
		{
			// innovation over .NET byte-Arrays are no numbers but streams
			// that means they lose their byte array type (MSB, LSB) if used as number
			// solution: the current templated string operators don't care whether a
			// byte means a + or -.
			// they simple analyze and compare byte fields with each other.
			// this decreases the need to have overloads, templates, and dedicated code for
			// byte arrays.

			// special case: the shorter string might simple have leading zeros
			if (x.Length > y.Length)
			{
				// get the difference
				var diff = x.Length - y.Length;

				// x might be a longer number, or an error
				if (!StartsWithLeadingZeros(x, diff))
				{
					// definitely longer
					return 1;
				}

				// too many leading zeros, cut them off
				var cutX = new byte[y.Length];
				// Removes the leading zeros so both arrays have equal length; for example {0,0,5}
				// against {5} compares as {5} against {5}.
				System.Array.Copy(x, diff, cutX, 0, x.Length - diff);
				// get the cut one
				x = cutX;
			}
			else if (y.Length > x.Length)
			{
				// get the difference
				var diff = y.Length - x.Length;

				// y might be a longer number, or an error
				if (!StartsWithLeadingZeros(y, diff))
				{
					// definitely longer
					return -1;
				}

				// too many leading zeros, cut them
				var cutY = new byte[x.Length];
				// Same trimming for y, so lengths are equal when the comparison below runs.
				System.Array.Copy(y, diff, cutY, 0, y.Length - diff);
				// get the cut one
				y = cutY;
			}
			// After trimming, arrays are compared byte by byte as unsigned big-endian numbers;
			// null arrays are not handled and throw.
			return CompareLengthEqualByteArrays(x, y);
		}

		private int CompareLengthEqualByteArrays(byte[] x, byte[] y)
		{
			for (var i = 0; i < x.Length; i++)
			{
				if (x[i] != y[i])
				{
					// The first differing byte decides the result, so index 0 is the most
					// significant byte.
					return x[i].CompareTo(y[i]);
				}
			}

			return 0;
		}

		private bool StartsWithLeadingZeros(byte[] data, int lengthDelta)
		{
			for (var i = 0; i < lengthDelta; ++i)
			{
				if (data[i] != 0)
				{
					// found a non-zero
					return false;
				}
			}
			// no non-zeros found
			return true;
		}
	}

	/// <summary>
	/// Helpers that modify arrays in place; the caller keeps ownership of the arrays passed in.
	/// </summary>
	internal static class ByteArrUtil
	{
		/// <summary>
		/// set all bytes to the given value
		/// </summary>
		/// <param name="bytes">target byte array</param>
		/// <param name="value">value to set</param>
		internal static void SetBytes(byte[] bytes, byte value)
		{
			for (var i = 0; i < bytes.Length; i++)
				bytes[i] = value;
		}

		internal static void SetBytesWithUShort(byte[] bytes, ushort value)
		{
			var lsb = (byte) value;
			var msb = (byte) (value >> 8);
			// Writes the value little-endian in pairs; with an odd length the last byte is left
			// unchanged.
			for (var i = 0; i < bytes.Length - 1; i = i + 2)
			{
				bytes[i] = lsb;
				bytes[i + 1] = msb;
			}
		}

		/// <summary>
		/// check if for the first items the byte arrays are equal
		/// </summary>
		/// <param name="bytes1">left side for comparison</param>
		/// <param name="bytes2">right side for comparison</param>
		/// <param name="numberOfItems">number of bytes to compare</param>
		/// <returns>true if equal, false otherwise</returns>
		internal static bool Equals(byte[] bytes1, byte[] bytes2, int numberOfItems)
		{
			// handle reference types
			if (bytes1 == bytes2)
				return true;

			// handle null
			if ((null == bytes1) || (null == bytes2))
				return false;

			// A requested count larger than either array gives false instead of an index error.
			if ((bytes1.Length < numberOfItems) || (bytes2.Length < numberOfItems))
			{
				return false;
			}

			for (var i = 0; i < numberOfItems; i++)
			{
				if (bytes1[i] != bytes2[i])
					return false;
			}

			return true;
		}

		internal static bool Equals(byte[] bytes1, byte[] bytes2)
		{
			// handle reference types
			if (bytes1 == bytes2)
				return true;

			// handle null
			if ((null != bytes1) && (null != bytes2))
			{
				if (bytes1.Length != bytes2.Length)
					return false;

				for (var i = 0; i < bytes1.Length; i++)
				{
					if (bytes1[i] != bytes2[i])
						return false;
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// - swap array halfwords for uneven number of bytes don't change the latest byte !
		/// </summary>
		/// <param name="bytes">target byte array</param>
		internal static bool Swab(byte[] bytes)
		{
			try
			{
				// With an odd length, the last byte has no partner and is left as it is.
				for (var i = 0; i + 1 < bytes.Length; i = i + 2)
				{
					var temp = bytes[i];
					bytes[i] = bytes[i + 1];
					bytes[i + 1] = temp;
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
