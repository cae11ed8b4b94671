/*
 * A second Json.NET converter between JSON and AuditDatafieldValues, following the same token and
 * FieldTypeEnum dispatch as AuditDatafieldConverter but differing in the details. Arrays are tried
 * as DetailFieldOptionsModel lists before string lists, objects count as measure units only
 * through a MeasureUnit key, and writing has no CAP attachment case. Like the other converter it
 * holds no state between calls.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace AlteRix
{
    public class AuditDatafieldOptionsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // indicates that the ReadJson/Write convertes will 
            // handle deserialization conversion for any type
            // unless overriden in a derived type that returns
            // false - no other custom JsonConverters will handle
            // this type
            return true;
        }

        /// <summary>
        /// Null and scalar handling match AuditDatafieldConverter.ReadJson, including
        /// OverflowException for integers outside Int32 and narrowing of floats to single
        /// precision.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            AuditDatafieldValues dynamicVal = null;
            if (reader.TokenType == JsonToken.Null)
            {
                return dynamicVal;
            }
            else if (reader.TokenType == JsonToken.StartArray) // Try casting the object to known value
            {
                var list = JToken.Load(reader);
                try
                {
                    // DetailFieldOptionsModel is tried first here, while the other converter
                    // starts with DataFieldListItem, so the same array can come out as a different
                    // list type depending on which converter reads it.
                    var mscFieldOption = list.ToObject<List<DetailFieldOptionsModel>>();
                    dynamicVal = new AuditDatafieldValues(mscFieldOption);
                }
                catch (Exception)
                {
                    try
                    {
                        // Reached when the elements cannot form DetailFieldOptionsModel objects,
                        // for example an array of plain strings like ['x','y'].
                        var causeList = list.ToObject<List<string>>();
                        dynamicVal = new AuditDatafieldValues(causeList);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // Repeats the first conversion on the same token; if it throws again,
                            // dynamicVal stays null and the whole array reads as null.
                            var mscFieldOption = list.ToObject<List<DetailFieldOptionsModel>>();
                            dynamicVal = new AuditDatafieldValues(mscFieldOption);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            else if (reader.TokenType == JsonToken.StartObject)
            {
                JObject jObject = JObject.Load(reader);
                // Only MeasureUnit selects a measure unit here, so an object such as {'Unit':'kg'}
                // with no StatusCode is read as a DataFieldDict.
                if (jObject["MeasureUnit"] != null)
                {
                    var measureUnit = jObject.ToObject<DataFieldMeasureUnit>();
                    dynamicVal = new AuditDatafieldValues(measureUnit);
                }
                else if (jObject["StatusCode"] != null)
                {
                    var statusInfo = jObject.ToObject<DataFieldStatus>();
                    dynamicVal = new AuditDatafieldValues(statusInfo);
                }
                else
                {
                    var objDict = jObject.ToObject<DataFieldDict>();
                    dynamicVal = new AuditDatafieldValues(objDict);
                }
            }
            else
            {
                // Scalars are wrapped in JValue so the explicit casts below can convert
                // reader.Value.
                JValue jValue = new JValue(reader.Value);

                switch (reader.TokenType)
                {
                    case JsonToken.String:
                        {

                            string value = (string)jValue;
                            dynamicVal = new AuditDatafieldValues(value);
                            break;
                        }
                    case JsonToken.Integer:
                        {
                            var iValue = (int)jValue;
                            dynamicVal = new AuditDatafieldValues(iValue);
                            break;
                        }
                    case JsonToken.Boolean:
                        {
                            var bValue = (bool)jValue;
                            dynamicVal = new AuditDatafieldValues(bValue);
                            break;
                        }
                    case JsonToken.Float:
                        {
                            var fValue = (float)(float)jValue;
                            dynamicVal = new AuditDatafieldValues(fValue);
                            break;
                        }
                    // Other scalar tokens, such as dates, keep their culture-dependent ToString
                    // text.
                    default:
                        {
                            dynamicVal = new AuditDatafieldValues(jValue.ToString());
                            break;
                        }
                }
            }
            return dynamicVal;
        }
        public override bool CanWrite => true;

        /// <summary>
        /// Like the other converter's WriteObject, this serializes with Json.NET's default
        /// serializer, not the one passed to WriteJson.
        /// </summary>
        private void WriteObject<T>(JsonWriter writer, T dataObject)
        {
            var jToken = JToken.FromObject(dataObject);
            if (jToken != null)
            {
                jToken.WriteTo(writer);
            }
            else
            {
                writer.WriteNull();
            }
        }

        /// <summary>
        /// A null value writes JSON null before the cast; otherwise the output is chosen by
        /// FieldTypeEnum as in AuditDatafieldConverter.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            AuditDatafieldValues obj = value as AuditDatafieldValues;
            switch (obj.FieldTypeEnum)
            {
                case DataFieldTypeEnum.eFTDict:
                    if (obj.ValueDict != null)
                    {
                        WriteObject(writer, obj.ValueDict);
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                    break;
                case DataFieldTypeEnum.eFTMeasureUnit:
                    if (obj.DataFieldUnit != null)
                    {
                        WriteObject(writer, obj.DataFieldUnit);
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                    break;
                case DataFieldTypeEnum.eFTSTatusInfo:
                    if (obj.ValueStatusInfo != null)
                    {
                        WriteObject(writer, obj.ValueStatusInfo);
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                    break;
                case DataFieldTypeEnum.eFTList:
                    if (obj.ValueList != null)
                    {
                        WriteObject(writer, obj.ValueList);
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                    break;
                case DataFieldTypeEnum.eFTString:
                    if (obj.ValueStr != null)
                    {
                        WriteObject(writer, obj.ValueStr);
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                    break;
                case DataFieldTypeEnum.eFTInt:
                    WriteObject(writer, obj.ValueInt);
                    break;
                case DataFieldTypeEnum.eFTFloat:
                    WriteObject(writer, obj.ValueFloat);
                    break;
                case DataFieldTypeEnum.eFTBool:
                    WriteObject(writer, obj.ValueBool);
                    break;
                case DataFieldTypeEnum.eFTStringList:
                    WriteObject(writer, obj.StringList);
                    break;
                case DataFieldTypeEnum.eFTMSCategoryList:
                    WriteObject(writer, obj.MSCategoryList);
                    break;
                // Tags with no case, including eFTCAPAttachmentList, write ValueStr instead.
                default:
                    WriteObject(writer, obj.ValueStr);
                    break;
            }
        }
    }
}
