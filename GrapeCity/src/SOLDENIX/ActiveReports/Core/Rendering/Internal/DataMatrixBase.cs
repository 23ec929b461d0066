namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using GrapeCity.ActiveReports.BarCodes;
  using System;

  /// <summary>
  /// Holds the settings shared by Data Matrix symbols and sizes the codeword buffer before
  /// encoding.
  /// </summary>
  internal abstract class DataMatrixBase : BarcodeBase
  {
    /// <summary>
    /// Structured append mode.
    /// </summary>
    public bool StructuredAppend;

    /// <summary>
    /// Symbol position in stream (1-8).
    /// </summary>
    public int StructureNumber;

    /// <summary>
    /// Distinguishes symbols from different files.
    /// </summary>
    public byte FileIdentifier;

    /// <summary>
    /// Use ISO 16022:2006 standard placement and layout of the data symbol's codewords.
    /// Default false.
    /// </summary>
    public bool UseISOStandardPlacement;

    /// <summary>
    /// The symbol reserves no quiet-zone modules of its own.
    /// </summary>
    public const int QuietZone = 0;

    /// <summary>
    /// Maximum number of CodeWords per data matrix symbol (ECC 000-140).
    /// </summary>
    public virtual int MaxCodeWords
    {
      get
      {
        return 4096;
      }
    }

    /// <summary>Validates the input and allocates the codewords.</summary>
    protected override void ValidateInput()
    {
      base.ValidateInput();
      // Any failure during allocation other than BarCodeException is reported as BadValue, so
      // callers see a single exception type.
      try
      {
        this.AllocateCodewords();
      }
      catch (BarCodeException)
      {
        // A BarCodeException raised by a derived allocator is passed on with its own error code.
        throw;
      }
      catch (Exception)
      {
        throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
      }
      // Runs only after allocation has succeeded, so overrides can rely on the buffer existing.
      this.OnCodewordsAllocated();
    }

    /// <summary>
    /// Allocates the codeword buffer.
    /// </summary>
    protected virtual void AllocateCodewords()
    {
      // The buffer is sized by MaxCodeWords, so a derived class that changes that limit also
      // changes the buffer length.
      this.altBinaryData = new byte[this.MaxCodeWords];
    }

    /// <summary>
    /// Called after AllocateCodewords.
    /// </summary>
    protected virtual void OnCodewordsAllocated()
    {
    }

    /// <summary>
    /// Data matrix ECC 200 symbol size specification.
    /// </summary>
    public DataMatrixEcc200SymbolSize Ecc200SymbolSize = DataMatrixEcc200SymbolSize.SquareAuto;

    /// <summary>
    /// Data matrix ECC 000 - 140 symbol size specification.
    /// </summary>
    public DataMatrixEcc000_140SymbolSize Ecc000_140SymbolSize = DataMatrixEcc000_140SymbolSize.Auto;

    /// <summary>
    /// Data matrix Ecc 200 encoding mode.
    /// </summary>
    public DataMatrixEcc200EncodingMode Ecc200EncodingMode = DataMatrixEcc200EncodingMode.Auto;

    /// <summary>
    /// Data matrix ECC mode.
    /// </summary>
    public DataMatrixEccMode EccMode = DataMatrixEccMode.ECC200;
  }
}
