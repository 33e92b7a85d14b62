/*
 * Severity levels for evaluation messages, ordered Info, Warning, Error from zero.
 */
using System.Xml.Serialization;

namespace ELTENOR.Model
{
    public enum EvaluationMessageType
    {
        Info,
        Warning,
        Error
    }
}
