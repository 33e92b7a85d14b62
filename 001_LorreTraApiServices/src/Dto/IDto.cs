using System;

namespace LorreTra.ApiServices.Dto
{
    /// <summary>
    /// The members every server record carries: its id, legacy id, ETag and times.
    /// </summary>
    public interface IDto
    {
        Guid? Id { get; }
        Guid? LegacyId { get; }
        DateTime Created { get; }
        DateTime LastModified { get; }
        string ETag { get; }
    }
}
