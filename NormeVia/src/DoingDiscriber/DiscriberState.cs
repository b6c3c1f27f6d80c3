/*
 * Holds one discriber state: its graphic objects and memory-map sections. Both lists start empty
 * and are exposed directly, so callers change them in place.
 */
using System.Collections.Generic;

namespace NormeVia.DoingDiscriber {
  public class DiscriberState {
    private List<CGraphicObject> _grObjects = new List<CGraphicObject>();
    private List<MemMapMaker.SECTIONSTRUCT> _MemMapState = new List<MemMapMaker.SECTIONSTRUCT>();
    public DiscriberState() {
    }

    public List<CGraphicObject> GraphicsObjects {
      get {
        return _grObjects;
      }
    }

    public List<MemMapMaker.SECTIONSTRUCT> MemMapState {
      get {
        return _MemMapState;
      }
    }
  }
}
