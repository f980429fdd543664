using System;

namespace BellaVia.Storage
{
	/// <summary>
	/// Defines some well-known GUIDs.
	/// </summary>
	public sealed class ContainerConstants
	{
		private ContainerConstants()
		{
		}

		//----------------------------------------------------------------------
		/// <summary>
		/// Object resource type for the stream header.
		/// </summary>
		public static ObjectResourceType StreamHeaderObjResType
		{
			get
			{
				return s_StreamHeaderObjResType;
			}
		}

		/// <summary>
		/// Object resource type for the session footer.
		/// </summary>
		public static ObjectResourceType SessionFooterObjResType
		{
			get
			{
				return s_SessionFooterObjResType;
			}
		}

		/// <summary>
		/// Blob resource type for the stream header.
		/// </summary>
		public static BlobResourceType StreamHeaderBlobResType
		{
			get
			{
				return s_StreamHeaderBlobResType;
			}
		}

		/// <summary>
		/// Blob resource type for the session footer.
		/// </summary>
		public static BlobResourceType SessionFooterBlobResType
		{
			get
			{
				return s_SessionFooterBlobResType;
			}
		}

		/// <summary>
		/// The GUID indicating valid session header and footer.
		/// </summary>
		public static Guid HeaderFooterSessionGuid
		{
			get
			{
				return SpecialGuids.HeaderFooterSessionGuid;
			}
		}

		//----------------------------------------------------------------------
		static ObjectResourceType s_StreamHeaderObjResType = new ObjectResourceType((ResourceTypeValue)53008);
		static ObjectResourceType s_SessionFooterObjResType = new ObjectResourceType((ResourceTypeValue)53024);
		/// <summary>
		/// Both blob types share one value; header and footer entries are told apart by their
		/// object resource types.
		/// </summary>
		static BlobResourceType s_StreamHeaderBlobResType = new BlobResourceType(ResourceTypeValue.Data);
		static BlobResourceType s_SessionFooterBlobResType = new BlobResourceType(ResourceTypeValue.Data);
	}
}
