using System;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Interface to database for data import mapping
    /// </summary>
    public interface IMappingTableDatabase
    {
        #region Attribute Types

        /// <summary>
        /// Find attribute type for specified attribute input type and value input attribute
        /// </summary>
        /// <param name="attribType">Input attribute type</param>
        /// <param name="attribValue">Input attribute value</param>
        /// <returns>Stored attribute type for the type name</returns>
        Task<AttributeType> FindAttributeTypeAsync(AttributeType attribType, AttributeValue attribValue);

        /// <summary>
        /// Add an attribute type to the database
        /// </summary>
        /// <param name="attribType">Input attribute type</param>
        /// <returns>GUID for added attribute type</returns>
        Task<Guid> AddAttributeTypeAsync(AttributeType attribType);

        #endregion

        #region Attribute Values

        /// <summary>
        /// Check if an attribute value exists
        /// </summary>
        /// <param name="attribValue">Input attribute value</param>
        /// <param name="dbTypeId">Stored database type ID</param>
        /// <returns>Stored attribute value, if not found a stub which passes HasData test</returns>
        Task<AttributeValue> FindAttributeValueAsync(AttributeValue attribValue, Guid dbTypeId);

        /// <summary>
        /// Add an attribute value to the database
        /// </summary>
        /// <param name="attribValue">Input attribute value</param>
        /// <returns>GUID for added attribute value</returns>
        Task<Guid> AddAttributeValueAsync(AttributeValue attribValue);

        #endregion

        #region Athletes

        /// <summary>
        /// Find athlete in the database from the athlete name
        /// </summary>
        /// <param name="athlete">Athlete object to search for</param>
        /// <returns>Athlete object in the database (if found - HasData is true)</returns>
        Task<Athlete> FindAthleteAsync(Athlete athlete);

        /// <summary>
        /// Add an athlete object to the database
        /// </summary>
        /// <param name="athlete">Athlete object to add to the database</param>
        /// <returns>Guid of the newly added athlete stored in the database</returns>
        Task<Guid> AddAthleteAsync(Athlete athlete);

        #endregion

        #region Recordings

        /// <summary>
        /// Add recording to the database
        /// </summary>
        /// <param name="recording">Recording object to add. The Athlete property must be a valid database athlete object</param>
        /// <returns>Guid of the newly added recording stored in the database</returns>
        Task<Guid> AddRecordingAsync(Recording recording);

        #endregion

        #region Jumps

        /// <summary>
        /// Add jump to the database
        /// </summary>
        /// <param name="jump">Jump object to add. The Recording and Athlete property must be a valid database objects</param>
        /// <returns>Guid of the newly added jump stored in the database</returns>
        Task<Guid> AddJumpAsync(Jump jump);

        #endregion

        #region Top-level

        /// <summary>
        /// Using specified attribute type and value, get an existing attribute from the database
        /// or create it if it does not exist
        /// </summary>
        /// <param name="scope">Attribute scope</param>
        /// <param name="typeName">Attribute type name</param>
        /// <param name="valueName">Attribute value name</param>
        /// <returns>Attribute object representing the specified one in the database (or a copy)</returns>
        Task<ELTENOR.Model.Attribute> GetCreateAttributeAsync(AttributeScope scope, string typeName, string valueName);
        
        #endregion
    }
}
