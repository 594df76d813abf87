namespace WELTETIX.RemoteTvApp
{
  using System;

  /// <summary>
  /// Conversion between String and Duration (TimeSpan)
  /// </summary>
  public class DurationConverter : System.ComponentModel.TypeConverter
  {
    #region Public methods

    /// <summary>
    /// Checks whether the given type can be converted from.
    /// </summary>
    /// <param name="context">Context for type conversion.</param>
    /// <param name="sourceType">Type of the source object.</param>
    /// <returns>True if this converter can convert from the provided type, false if not.</returns>
    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
    {
      if (sourceType == typeof(string))
        return true;

      return base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Checks whether the given type can be converted to.
    /// </summary>
    /// <param name="context">Context for type conversion.</param>
    /// <param name="destType">Type of the destination object.</param>
    /// <returns>True if this converter can convert to the provided type, false if not.</returns>
    public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destType)
    {
      if (destType == typeof(string))
        return true;

      return base.CanConvertTo(context, destType);
    }

    /// <summary>
    /// Valid values are durations in seconds (int), the type ConvertTo takes; the framework's own
    /// check would ask for a conversion from int, which this converter does not offer.
    /// </summary>
    public override bool IsValid(System.ComponentModel.ITypeDescriptorContext context, object value)
    {
      return value is int;
    }

    /// <summary>
    /// Converts the given object to another type.
    /// </summary>
    /// <param name="context">Context for type conversion.</param>
    /// <param name="culture">Culture used for conversion.</param>
    /// <param name="value">Object that should be converted.</param>
    /// <returns>Converted object.</returns>
    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context,
                                       System.Globalization.CultureInfo culture,
                                       object value)
    {
      string str;
      string[] parts;

      // Only strings are parsed here. A null value would throw on GetType before this check.
      if (CanConvertFrom(context, value.GetType()))
      {
        str = (string)value;

        // Split into parts.
        parts = str.Split(':');

        // Make sure we have 3 parts.
        if (parts.Length == 1)
        {
          // Pads the text to hours:minutes:seconds so TimeSpan.Parse reads a bare number as
          // seconds, e.g. "45" -> "00:00:45", and "5:30" as minutes:seconds -> "00:5:30".
          str = "00:00:" + str;
        }
        else if (parts.Length == 2)
        {
          str = "00:" + str;
        }

        try
        {
          // Returns whole seconds as an int, not a TimeSpan, e.g. "1:02:05" -> 3725. Fractions are
          // truncated.
          return (int)System.TimeSpan.Parse(str).TotalSeconds;
        }
        catch
        {
          // Any text TimeSpan.Parse rejects gives null instead of an exception, e.g. "abc", or
          // "90" because 90 is out of range as seconds.
          return null;
        }
      }

      return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Converts the given object to another type.
    /// </summary>
    /// <param name="context">Context for type conversion.</param>
    /// <param name="culture">Culture used for conversion.</param>
    /// <param name="value">Object that should be converted.</param>
    /// <param name="destinationType">Type the object should be converted to.</param>
    /// <returns>Converted object.</returns>
    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, 
                                     System.Globalization.CultureInfo culture, 
                                     object value, 
                                     Type destinationType)
    {
      TimeSpan span;

      if (CanConvertTo(context, destinationType))
      {
        // Given value is in sec
        span = System.TimeSpan.FromSeconds( (int)value );

        // An hours field appears only when the Hours component is non-zero. Otherwise the output
        // is minutes:seconds, e.g. 125 -> "2:05".
        if (span.Hours > 0)
        {
          // TotalHours is used so spans of a day or more still count every hour, e.g. 3725 ->
          // "1:02:05" and 90000 -> "25:00:00".
          return String.Format("{0}:{1}:{2}", ((int)span.TotalHours).ToString("D"), span.Minutes.ToString("D2"), span.Seconds.ToString("D2"));
        }
        else
        {
          return String.Format("{0}:{1}", span.Minutes.ToString("D"), span.Seconds.ToString("D2"));
        }
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }
    #endregion
  }
}
