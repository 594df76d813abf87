/*
 * Wraps a TypeConverter for one value type and adds null handling, range limits and an optional
 * set of standard values, so that text or other objects can be turned into typed values, checked,
 * and turned back into strings. Incoming objects go through ObjectToValue. It passes assignable
 * instances through, maps the null string to null, or delegates to the converter, then runs
 * IsValidValue and throws if the result fails. The reverse path, ValueToObject and ValueToString,
 * uses the converter's ConvertTo. ValueToDisplayString prefers a reflected ToString(format,
 * provider) that is re-resolved whenever DisplayStringFormat or CultureInfo is set. Standard-value
 * lookups work on any ICollection and take a direct path for IList.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;

namespace WELTETIX.BaseControls {
	public class ExtendedTypeConverter {
		private Type				m_ValueType;
		private TypeConverter m_TypeConverter;
		private	object			m_DefaultValue;
		private bool				m_bAllowNull;
		private string			m_NullString;
		private string			m_NullDisplayString;
		private string      m_DisplayStringFormat;
		/// <summary>
		/// Cached ToString(string, IFormatProvider) of ValueType; it is non-null only after a
		/// non-empty format or a culture has been set and the type has that overload.
		/// </summary>
		private MethodInfo  m_ToStringInfo;
		private object			m_MinimumValue;
		private object			m_MaximumValue;
		private ICollection	m_StandardValues;
		private bool				m_AllowOnlyStandardValues;
		private CultureInfo m_CultureInfo;

		/// <summary>
		/// Uses the converter that TypeDescriptor reports for ValueType.
		/// </summary>
		public ExtendedTypeConverter(Type ValueType) : this(ValueType,TypeDescriptor.GetConverter(ValueType)){
		}
		public ExtendedTypeConverter(Type ValueType,TypeConverter Converter){
			m_ValueType=ValueType;
			m_TypeConverter=Converter;
			// Value types start at their zero default (0 for int, false for bool) and reject null;
			// reference types default to null and accept it.
			if(m_ValueType.IsValueType){
				m_DefaultValue=Activator.CreateInstance(m_ValueType);
				m_bAllowNull=false;
			}else{
				m_DefaultValue=null;
				m_bAllowNull=true;
			}

			m_StandardValues=null;
			m_AllowOnlyStandardValues=false;
			m_MaximumValue=null;
			m_MinimumValue=null;
			m_NullString="";
			m_NullDisplayString="";
		}

		public Type ValueType {get {return this.m_ValueType;}}
		public object DefaultValue {get{return this.m_DefaultValue;} set{this.m_DefaultValue=value;}}
		public bool AllowNull {get{return this.m_bAllowNull;} set{this.m_bAllowNull=value;}}
		public string NullString {get{return this.m_NullString;} set{this.m_NullString=value;}}
		public string NullDisplayString {get{return this.m_NullDisplayString;} set{this.m_NullDisplayString=value;}}
		/// <summary>
		/// Setting the format re-resolves the reflected ToString, so ValueToDisplayString picks up
		/// the change at once.
		/// </summary>
		public string DisplayStringFormat{get{return this.m_DisplayStringFormat;} set{this.m_DisplayStringFormat = value; this.UpdateToStringMethodInfo();}}
		public bool SupportsStringConversion {
			// Both directions are required; a converter that can parse but not format reports
			// false, and ObjectToValue then throws for strings.
			get{return this.m_TypeConverter.CanConvertFrom(typeof(string)) && this.m_TypeConverter.CanConvertTo(typeof(string));}
		}

		public object MinimumValue {get{return this.m_MinimumValue;} set{this.m_MinimumValue=value;}}
		public object MaximumValue {get{return this.m_MaximumValue;} set{this.m_MaximumValue=value;}}
		public bool AllowOnlyStandardValues {get{return this.m_AllowOnlyStandardValues;} set{this.m_AllowOnlyStandardValues=value;}}
		/// <summary>
		/// The culture is passed to every converter call, and setting it also re-resolves ToString.
		/// </summary>
		public CultureInfo CultureInfo {get{return this.m_CultureInfo;} set{this.m_CultureInfo=value; this.UpdateToStringMethodInfo();}}

		public virtual bool IsNullString(string Str) {return Str==null || Str==this.NullString;}
		/// <summary>
		/// Order matters: a standard value is accepted even if it is out of range, or null while
		/// AllowNull is false, and AllowOnlyStandardValues rejects everything else before any range
		/// check. Example: with Minimum 1, Maximum 10 and value 12, max.CompareTo(12) is negative,
		/// so the result is false. Any exception, such as a bound that is not IComparable or a
		/// comparison with another type, also yields false.
		/// </summary>
		public bool IsValidValue(object Value){
			try{
				if(this.IsInStandardValues(Value)) return true;
				if(this.AllowOnlyStandardValues) return false;
				if(Value==null){
					if(this.AllowNull) return true;
					return false;
				}
				if(this.m_MaximumValue!=null){
					IComparable max=(IComparable) this.m_MaximumValue;
					if(max.CompareTo(Value)<0) return false;
				}
				if(this.m_MinimumValue!=null){
					IComparable min=(IComparable) this.m_MinimumValue;
					if(min.CompareTo(Value)>0) return false;
				}
				// Values that pass the range test can still be vetoed by the converter.
				return this.m_TypeConverter.IsValid(Value);
			}catch(Exception){return false;}
		}
		public bool IsValidObject(object Object){Object value; return IsValidObject(Object,out value);}
		public bool IsValidObject(object Object,out object Value){
			// Value stays null whenever ObjectToValue throws, including when it rejects the
			// converted value.
			Value=null;
			try{
				Value=this.ObjectToValue(Object);
				return IsValidValue(Value);
			}catch(Exception){return false;}
		}
		public bool IsValidString(string String){object value; return IsValidString(String,out value);}
		public bool IsValidString(string String,out object Value){return IsValidObject(String,out Value);}

		/// <summary>
		/// Strings are tested against the null string first, so that string maps to null even when
		/// ValueType is string. Non-assignable non-strings go through ConvertFrom, and stay null if
		/// there is no converter. The result must pass IsValidValue or ApplicationException is
		/// thrown, so null comes back only where AllowNull or a null standard value permits it.
		/// </summary>
		public object ObjectToValue(object Object){
			object Value=null;
			if(Object!=null){
				if(Object is string){
					string Str=(string) Object;
					if(this.IsNullString(Str)){
						Value=null;
					}else{
						// When ValueType accepts strings, the text is used as is, without parsing.
						if(this.m_ValueType.IsAssignableFrom(Object.GetType())){
							Value=Object;
						}else{
							if(this.SupportsStringConversion){
								Value=this.m_TypeConverter.ConvertFromString(null,this.CultureInfo,Str);
							}else{
								throw new ApplicationException("String conversion not supported.");
							}
						}
					}
				}else{
					if(this.m_ValueType.IsAssignableFrom(Object.GetType())){
						Value=Object;
					}else{
						if(this.m_TypeConverter!=null)Value=this.m_TypeConverter.ConvertFrom(null,this.CultureInfo,Object);
					}
				}
			}
			if(IsValidValue(Value)){
				return Value;
			}else{
				throw new ApplicationException("Cannot convert object to "+ValueType.Name);
			}
		}
		/// <summary>
		/// Returns Value itself if it already fits ResultObjectType; null stays null, and without a
		/// converter a non-fitting value also yields null.
		/// </summary>
		public object ValueToObject(object Value,Type ResultObjectType){
			object Object=null;
			if(Value!=null){
				if(ResultObjectType.IsAssignableFrom(Value.GetType())){
					Object=Value;
				}else{
					if(this.m_TypeConverter!=null)Object=this.m_TypeConverter.ConvertTo(null,this.CultureInfo,Value,ResultObjectType);
				}
			}
			return Object;
		}
		public string ValueToString(object Value){
			object Object=this.ValueToObject(Value,typeof(string));
			if(Object==null) return null;
			return (string) Object;
		}
		/// <summary>
		/// Null shows NullDisplayString. Otherwise the reflected ToString wins and its result is
		/// returned directly, then the converter's string form, then plain ToString. Example:
		/// format "N2" and culture en-US on a decimal 1234.5 give "1,234.50".
		/// </summary>
		public virtual string ValueToDisplayString(object Value){
			object DisplayString=null;
			if(Value==null){
				DisplayString=this.NullDisplayString;
			}else{
				if(this.m_ToStringInfo != null)
					return this.m_ToStringInfo.Invoke(Value, new object[] { this.m_DisplayStringFormat, this.m_CultureInfo }) as string;
				if(this.SupportsStringConversion){
					DisplayString=this.ValueToString(Value);
				}else{
					DisplayString=Value.ToString();
				}
			}
			if(DisplayString is string){
				return (string) DisplayString;
			}else{
				// Reached when, for example, the converter's string conversion yields null.
				throw new ApplicationException("Cannot convert value to display string");
			}
		}
		public object StringToValue(string String){
			return this.ObjectToValue(String);
		}

		/// <summary>
		/// Linear scan with Equals, where null matches only a null entry; false when no standard
		/// values are set.
		/// </summary>
		public virtual bool IsInStandardValues(object Value){
			if(this.m_StandardValues==null)return false;
			foreach(object curValue in this.m_StandardValues){
				if((curValue==null && Value==null) || (curValue!=null && curValue.Equals(Value))) return true;
			}
			return false;
		}
		/// <summary>
		/// An IList is indexed directly and raises its own error on a bad index; other collections
		/// are walked, and a negative or too-large index ends in ArgumentException.
		/// </summary>
		public virtual object GetStandardValue(int Index){
			if(this.m_StandardValues==null)throw new ApplicationException("StandardValues not set.");
			IList List=this.m_StandardValues as IList;
			if(List!=null){
				return List[Index];
			}
			int curIndex=0;
			foreach(object val in this.m_StandardValues){
				if(curIndex==Index){
					return val;
				}
				curIndex++;
			}
			throw new ArgumentException("Index out of range.");
		}
		/// <summary>
		/// Returns -1 when not found; the IList path uses the list's own IndexOf equality.
		/// </summary>
		public virtual int IndexOfStandardValue(object Value){
			if(this.m_StandardValues==null)throw new ApplicationException("StandardValues not set.");
			IList List=this.m_StandardValues as IList;
			if(List!=null){
				return List.IndexOf(Value);
			}
			int curIndex=0;
			foreach(object curValue in this.m_StandardValues){
				if(curValue==null && Value==null) return curIndex;
				if(curValue!=null && curValue.Equals(Value)) return curIndex;
				curIndex++;
			}
			return -1;
		}

		/// <summary>
		/// GetMethod gives null for types without a public ToString(string, IFormatProvider), which
		/// leaves ValueToDisplayString on its fallback path; a culture alone enables the lookup,
		/// with a null format passed through.
		/// </summary>
		private void UpdateToStringMethodInfo(){
			this.m_ToStringInfo = null;
			if((this.m_DisplayStringFormat!=null && this.m_DisplayStringFormat.Length > 0) || this.m_CultureInfo!=null)
				this.m_ToStringInfo = this.ValueType.GetMethod("ToString", new Type [] { typeof(string), typeof(IFormatProvider) });
		}
	}
}
