// Stand-in for the QR code decoder's QRCodeDecodeController: the camera's QR reader, fed by the typed `scan TEXT`.
using UnityEngine;

/// <summary>
/// Between StartWork and StopWork, each text the camera reads (Host.Scanned) is raised through
/// onQRScanFinished.
/// </summary>
public class QRCodeDecodeController : MonoBehaviour {
  public delegate void QRScanFinished( string str );

  public event QRScanFinished onQRScanFinished;

  bool working;

  public void StartWork() {
    if( !working ) Host.Scanned += OnScanned;
    working = true;
  }

  public void StopWork() {
    if( working ) Host.Scanned -= OnScanned;
    working = false;
  }

  /// <summary>
  /// Readies the reader for the next code; it holds no state between reads.
  /// </summary>
  public void Reset() { }

  void OnDestroy() {
    StopWork();
  }

  void OnScanned( string text ) {
    onQRScanFinished?.Invoke( text );
  }
}
