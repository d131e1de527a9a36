/*
 * Declares lookups of localized strings and objects by string key, by enum value or by 16-bit
 * message id, each with an optional culture and, for strings, extra arguments. It also gives
 * access to the underlying ResourceManager for a key, enum value or id, and maps a message id to
 * its key.
 */
using System;
using System.Globalization;
using System.Resources;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Gets localized instrument messages by key, by enum id or by message id.
    /// </summary>
    public interface ISAResourceManager
    {
        string GetMessage(Int16 messageId);
        string GetMessage(Int16 messageId, CultureInfo ci);
        string GetMessage(string key);
        string GetMessageWithEnum(object enumKey);
        string GetMessage(string key, params object[] list);
        string GetMessageWithEnum(object enumKey, params object[] list);
        string GetMessage(string key, CultureInfo ci);
        string GetMessageWithEnum(object enumKey, CultureInfo ci);
        string GetMessage(string key, CultureInfo ci, params object[] list);
        string GetMessageWithEnum(object enumKey, CultureInfo ci, params object[] list);
        object GetObject(string key);
        object GetObjectWithEnum(object enumKey);
        object GetObject(string key, CultureInfo ci);
        object GetObjectWithEnum(object enumKey, CultureInfo ci);
        ResourceManager GetResourceManager(string key);
        ResourceManager GetResourceManagerFromEnum(object enumKey);
        ResourceManager GetResourceManager(Int16 messageId);
        string GetKeyFromMessageId(Int16 messageId);
    }
}
