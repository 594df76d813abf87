using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;


namespace WELTETIX.BaseControls
{
	/// <summary>
	/// A text box that converts its text to a data type and
	/// checks it against a pattern.
	/// </summary>
	public class GalrozaTypedTextBox : GalrozaTextBox
	{
		public delegate string AutoCompleteEventHandler( object sender, string Text );
		public event AutoCompleteEventHandler AutoComplete;

		private Color m_BackColor = SystemColors.Window;

		public GalrozaTypedTextBox() : this( typeof(string), null )
		{
		}

		public GalrozaTypedTextBox( Type DataType ) : this( DataType, null )
		{
		}

		/// <summary>
		/// Without an explicit converter, the default one registered for the data type is used.
		/// </summary>
		public GalrozaTypedTextBox( Type DataType, TypeConverter TypeConverter ) : base()
		{
			m_DataType	= DataType;
			m_Converter = TypeConverter;
			if( m_Converter == null )
			{
				m_Converter = TypeDescriptor.GetConverter(m_DataType);
			}
		}

		public override Color BackColor
		{
			// The colour set by the user is kept apart from base.BackColor, which is overwritten
			// with BackColorInvalid while the text is invalid.
			get => m_BackColor;
			set
			{
				m_BackColor = value;
				base.BackColor = value;
			}
		}

		/// <summary>
		/// The background color used if the entered text is invalid.
		/// </summary>
		private Color m_BackColorInvalid = Color.Red;

		/// <summary>
		/// The background color used if the entered text is invalid.
		/// </summary>
		[Category("Appearance")]
		[Description("The background color used if the entered text is invalid.")]
		public Color BackColorInvalid
		{
			get => m_BackColorInvalid;
			set => m_BackColorInvalid = value;
		}

		#region EnableBackColorInvalid related Definitions

		/// <summary>
		/// Whether BackColorInvalid is used if the entered text is invalid.
		/// </summary>
		private bool m_EnableBackColorInvalid = false;

		/// <summary>
		/// Determines if BackColorInvalid is used if the entered text is invalid.
		/// </summary>
		[Category("Appearance")]
		[Description("Determines if BackColorInvalid is used if the entered text is invalid.")]
		public bool EnableBackColorInvalid
		{
			get => m_EnableBackColorInvalid;
			set => m_EnableBackColorInvalid = value;
		}
		#endregion

		#region PatternMode related definitions

		[Flags]
		public enum PatternModes
		{
			None						= 0x00,
			LowerCaseLetters	= 0x01,
			UpperCaseLetters	= 0x02,
			Digits						= 0x04,
			NonAlphaNumeric	= 0x08,
			CharacterPattern	= 0x10,
			WildcardDOSPattern	= 0x20,
			RegexPattern		= 0x40,
			/// <summary>
			/// All combines only the character-class bits 0x01 to 0x08; GetRegExPattern matches the
			/// mode values exactly, so any combination not listed there gives an empty pattern.
			/// </summary>
			All							= 0x0f,
			AlphaNumeric		= 0x07,
		}

		/// <summary>
		/// The current pattern mode.
		/// </summary>
		private PatternModes m_PatternMode = PatternModes.None;

		/// <summary>
		/// Determines if and how pattern matching is used.
		/// </summary>
		[Category("Pattern")]
		[Description("Determines if and how pattern matching is used.")]
		public PatternModes PatternMode
		{
			get => m_PatternMode;
			set
			{
				m_PatternMode = value;
				// Both patterns are rebuilt because the key pattern is derived from the whole-text
				// pattern except in the wildcard and regex modes.
				UpdatePattern();
				UpdateKeyPattern();
			}
		}

		/// <summary>
		/// The custom pattern that may be used by the PatternMode.
		/// </summary>
		private string m_Pattern = null;

		/// <summary>
		/// The custom pattern that may be used by the PatternMode.
		/// </summary>
		[Category("Pattern")]
		[Description("The custom pattern that may be used by the PatternMode.")]
		public string Pattern
		{
			get => m_Pattern;
			set
			{
				m_Pattern = value;
				UpdatePattern();
				UpdateKeyPattern();
			}
		}

		/// <summary>
		/// The compiled pattern for the whole text.
		/// </summary>
		private Regex m_RegExPattern = null;

		/// <summary>
		/// The pattern for allowed keys.
		/// </summary>
		private string m_KeyPattern = null;

		/// <summary>
		/// The pattern for allowed keys.
		/// </summary>
		[Category("Pattern")]
		[Description("The pattern for allowed keys.")]
		public string KeyPattern
		{
			get => m_KeyPattern;
			set
			{
				m_KeyPattern = value;
				UpdateKeyPattern();
			}
		}

		/// <summary>
		/// The compiled pattern for allowed keys.
		/// </summary>
		private Regex m_RegExKeyPattern = null;

		#endregion

		#region DataType related members
		private Type m_DataType = null;
		private TypeConverter m_Converter = null;

		//Current valid value, or null if the conversion of the current text was NOT valid
		private object m_ValidValue = null;

		[DesignerSerializationVisibility(
			 DesignerSerializationVisibility.Hidden)]
		 [Browsable(false)]
		public Type DataType
		{
			get => m_DataType;
			set
			{
				m_DataType = value;
				if ( m_DataType != null )
				{
					m_Converter = TypeDescriptor.GetConverter(m_DataType);
				}
				else
				{
					 m_Converter = null;
				}
			}
		}

		 [Browsable(false)]
		 [DesignerSerializationVisibility(
			 DesignerSerializationVisibility.Hidden)]
		public TypeConverter TypeConverter
		{
			get => m_Converter;
			set => m_Converter = value;
		}

		 [Browsable(false)]
		 [DesignerSerializationVisibility(
			 DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get
			{
				// After the user edits the text, the value is converted again on every read, and
				// that conversion can throw on unparsable text.
				if ( m_bTextChanged )
				{
					return m_Converter.ConvertFromString( Text );
				}
				else
				{
					return m_ValidValue;
				}
			}
			set
			{
				if ( m_Converter.IsValid( value ) )
				{
					string strValue =  m_Converter.ConvertToString( value );
					if( strValue != Text )
						Text = strValue;
					m_ValidValue = value;
				}
				else
				{
					throw new ApplicationException("Invalid value for the current confguration.");
				}
				// Setting Text above raises OnTextChanged, which sets the flag, so it is cleared
				// only after the value is stored.
				m_bTextChanged = false;
			}
		}

		/// <summary>
		/// Exchange the Pattern	based on the following rules:
		///
		/// • 0 or more characters The asterisk (*) character matches any string
		/// • Any 1 character	The question mark (?) character matches any 1 character in a name or extension.
		/// </summary>
		/// <returns></returns>
		protected string EscapeRegEx( string str )
		{
			// Backslash must be escaped first, or the backslashes added by the later replacements
			// would be doubled.
			str = str.Replace( "\\", "\\\\" );
			str = str.Replace( ".", "\\." );
			str = str.Replace( "^", "\\^" );
			str = str.Replace( "$", "\\$" );
			str = str.Replace( "+", "\\+" );
			str = str.Replace( "|", "\\|" );
			str = str.Replace( "{", "\\{" );
			str = str.Replace( "}", "\\}" );
			str = str.Replace( "[", "\\[" );
			str = str.Replace( "]", "\\]" );
			str = str.Replace( "(", "\\(" );
			str = str.Replace( ")", "\\)" );

			// Only in wildcard mode do * and ? stay unescaped so ReplaceWildcardCharacters can
			// turn them into groups.
			if( PatternModes.WildcardDOSPattern != PatternMode)
			{
				str = str.Replace( "*", "\\*" );
				str = str.Replace( "?", "\\?" );
			}
			return str;
		}

		/// <summary>
		/// Turns the DOS wildcards into regular expression groups.
		/// </summary>
		/// <returns></returns>
		protected string ReplaceWildcardCharacters( string str )
		{
			// make ? and * all-inclusive
			str = str.Replace( "*", "(.+)" );
			str = str.Replace( "?", "(.)" );
			return str;
		}
		/// <summary>
		/// Anchors the expression to the whole text.
		/// </summary>
		/// <returns></returns>
		protected string FinishRegExString( string str )
		{
			str = "^(" + str + ")$";
			return str;
		}

		/// <summary>
		/// Turns the characters into a character class of one or more.
		/// </summary>
		/// <returns></returns>
		protected string AddCharacterCollectionMetacharacters( string str )
		{
			// An empty set is left empty, which after anchoring only matches empty text.
			if( str.Length > 0 )
			{
				// put a '[' and ']' surrounding it
				str = "[" + str + "]+";
			}
			return str;
		}

		private bool m_bTextChanged = false;
		#endregion


		#region Overrides

		protected override void OnTextChanged(EventArgs e)
		{
			if( ( m_bDoAutoCompleteUpdate ) && ( Text.Length > 0 ) )
			{
				string s = OnAutoComplete(Text);
				if( s != null )
				{
					string sUp = Text.ToUpper();

					// The suggestion is used only if it starts with the typed text, ignoring case;
					// the completed tail is left selected so further typing replaces it.
					if( s.ToUpper().IndexOf(
						sUp) == 0 )
					{
						// Auto-complete is switched off while Text is assigned, because that
						// assignment fires this handler again.
						m_bDoAutoCompleteUpdate = false;

						Text = s;
						SelectionStart	= sUp.Length;
						SelectionLength = Text.Length - sUp.Length;
						m_bDoAutoCompleteUpdate = true;
					}
				}
			}

			base.OnTextChanged (e);

			if ( m_EnableBackColorInvalid )
			{
				base.BackColor = IsValidPattern( Text ) ? BackColor : BackColorInvalid;
			}

			m_bTextChanged = true;
		}

		private bool m_bDoAutoCompleteUpdate = true;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if( (e.KeyValue == (int) Keys.Back) || (e.KeyValue == (int) Keys.Delete) )
			{
				// Deleting would otherwise be undone at once by auto-complete putting the same
				// suggestion back.
				m_bDoAutoCompleteUpdate = false;
			}
			base.OnKeyDown (e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if( ( e.KeyValue == (int) Keys.Back ) || ( e.KeyValue == (int) Keys.Delete ) )
			{
				m_bDoAutoCompleteUpdate = true;
			}
			base.OnKeyUp (e);
		}
		#endregion

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress (e);

			// Control characters such as backspace always pass; only printable characters are
			// checked against the key pattern.
			if( e.KeyChar >= ' ' )
			{
				e.Handled = !IsValidKeyPattern( e.KeyChar.ToString() );
			}
		}

		protected virtual bool IsValid( string Text, out object NewValue )
		{
			NewValue = null;
			return true;
		}

		protected virtual string OnAutoComplete(string Text)
		{
			if( AutoComplete != null )
			{
				return AutoComplete(this, Text);
			}
			else
			{
				return null;
			}
		}

		protected virtual bool IsValidPattern( string AText )
		{
			// see if we allow things to be pretty much unchecked
			if( PatternModes.None == PatternMode )
			{
				return true;
			}
			else if ( null == m_RegExPattern )
			{
				// A pattern that failed to compile makes every text invalid in any mode other than
				// None.
				return false;
			}

			return m_RegExPattern.IsMatch( AText );
		}

		protected virtual void UpdatePattern()
		{
			try
			{
				m_RegExPattern = new Regex( GetRegExPattern() );
			}
			catch( ArgumentException )
			{
				m_RegExPattern = null;
			}
		}

		protected virtual bool IsValidKeyPattern( string AText )
		{
			if ( null == m_RegExKeyPattern )
			{
				return true;
			}
			else
			{
				return m_RegExKeyPattern.IsMatch( AText );
			}
		}

		protected virtual void UpdateKeyPattern()
		{
			string regexPattern = null;

			m_RegExKeyPattern = null;

			if( PatternModes.None == PatternMode )
			{
				return;
			}
			else if ( PatternModes.WildcardDOSPattern == PatternMode ||  PatternModes.RegexPattern == PatternMode)
			{
				if( ( null == KeyPattern ) ||
					( 0 == KeyPattern.Length ) )
				{
					return;
				}
				regexPattern = KeyPattern;
			}
			else
			{
				// In the fixed character modes, each typed character is checked against the
				// whole-text pattern, which a single allowed character matches.
				regexPattern = GetRegExPattern();
			}

			try
			{
				m_RegExKeyPattern = new Regex( regexPattern );
			}
			catch( ArgumentException )
			{
				m_RegExKeyPattern = null;
			}
		}

		protected virtual string GetRegExPattern()
		{
			string regExPattern = "";

			switch( PatternMode )
			{
				case PatternModes.None:
					regExPattern = "";
					regExPattern = FinishRegExString( regExPattern );
					break;

				case PatternModes.LowerCaseLetters:
					regExPattern = "[a-z]+";
					regExPattern = FinishRegExString( regExPattern );
					break;

				case PatternModes.UpperCaseLetters:
					regExPattern = "[A-Z]+";
					regExPattern = FinishRegExString( regExPattern );
					break;

				case PatternModes.Digits:
					regExPattern = "[0-9]+";
					regExPattern = FinishRegExString( regExPattern );
					break;

				case PatternModes.NonAlphaNumeric:
					regExPattern = "[^a-zA-Z0-9]+";
					regExPattern = FinishRegExString( regExPattern );
					break;

				case PatternModes.CharacterPattern:
					regExPattern = Pattern ?? "";
					regExPattern = EscapeRegEx( regExPattern );
					regExPattern = AddCharacterCollectionMetacharacters( regExPattern );
					regExPattern = FinishRegExString( regExPattern );
					break;

				case PatternModes.WildcardDOSPattern:
					regExPattern = Pattern ?? "";
					regExPattern = EscapeRegEx( regExPattern );
					regExPattern = ReplaceWildcardCharacters( regExPattern );
					regExPattern = FinishRegExString( regExPattern );
					break;

				case PatternModes.RegexPattern:
					regExPattern = Pattern;
					break;

				case PatternModes.All:
					regExPattern = ".+";
					regExPattern = FinishRegExString( regExPattern );
					break;

				case PatternModes.AlphaNumeric:
					regExPattern = "[a-zA-Z0-9]+";
					regExPattern = FinishRegExString( regExPattern );
					break;

				default:
					break;
			}
			return regExPattern;
		}
	}
}
