/*
 * Upload lifecycle states numbered from zero in declaration order. Four steps each have an -ing
 * and an -ed value, followed by Removed and Error.
 */
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
	public enum MediaUploadState
	{
		Initial = 0,

		Converting, Converted,

		Creating, Created,

		Uploading, Uploaded,

		Completing, Completed,

		Removed,

		Error,
	}
}
