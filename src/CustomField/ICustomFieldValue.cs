/*
 * Internal contract for five read-write string properties, FIELD1 through FIELD5.
 */
namespace Encore.DAL.SQLServer.CustomField {
	internal interface ICustomFieldValue {
		string FIELD1 { get; set; }
		string FIELD2 { get; set; }
		string FIELD3 { get; set; }
		string FIELD4 { get; set; }
		string FIELD5 { get; set; }
	}
}
