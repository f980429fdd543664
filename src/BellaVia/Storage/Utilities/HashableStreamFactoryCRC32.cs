using System;
using System.IO;
using System.Security.Cryptography;
using BellaVia.Storage.Utilities.Properties;

namespace BellaVia.Storage.Utilities
{

    /// <summary>
    /// Implementation of IHashableStreamFactory.
    /// Creates streams which can calculate 32 bits CRC32 hash.
    /// </summary>
    public class HashableStreamFactoryCRC32 : IHashableStreamFactory
	{
		#region IHashableStreamFactory members
		#region Creation

		/// <summary>
		/// Create a hashable stream on the given base stream.
		/// </summary>
		/// <param name="stream">Source stream.</param>
		/// <returns>Hashable stream.</returns>
		public HashableStream Create(Stream stream)
		{
			// Each stream gets its own CRC_HashAlgorithm, so streams made by one factory do not
			// share hash state.
			return new HashableStreamImpl(stream, new CRC_HashAlgorithm());
		}
		#endregion Creation
		#region Properties

		/// <summary>
		/// Gets the identifier of the used hash algorithm.
		/// </summary>
		public Guid HashAlgorithmIdentifier 
		{
			get
			{
				// This identifier is what readers compare to pick the matching algorithm, so it
				// must stay the same for saved data to load.
				return HashableStream_HashID.HashID_CRC32;
			}
		}

		/// <summary>
		/// Gets the descrition of the hash algorithm.
		/// </summary>
		public string HashAlgorithmDescription 
		{
			get
			{
				return HashableStream_HashID.HashDesc_CRC32;
			}
		}

		/// <summary>
		/// Gets the size of the hash returned by the algorithm.
		/// </summary>
		public int HashSizeValue 
		{
			get
			{
				// Matches the four bytes that CRC_HashAlgorithm.HashFinal returns.
				return 32; // CRC32 is 32 bits
			}
		}
		#endregion Properties

	
		#endregion IHashableStreamFactory members

		
	}
}
