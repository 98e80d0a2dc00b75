/*
 * Keeps the state of one shapefile: the main and index file handles, header values, the overall
 * bounding box, a native shape buffer and a read-only flag, with accessors for these. Every public
 * method first clears any pending error, so a successful call never reports a stale error code.
 * The pointer overload of Open wraps the name in a reference-counted gtString, calls the gtString
 * overload, then releases its own reference. Close closes and releases the files, the name and the
 * buffer, and resets the header fields and bounds. Seek locates a record through the index file
 * when it is open, or through the main file otherwise.
 */
using System.Runtime.InteropServices;
using GpsToolsNET;



namespace GpsShapeNET
{
  internal partial class gtShapeFile : gtObject
  {
    private gtFile m_pMainFile;
    private gtFile m_pIndexFile;
    private int m_iFileCode;
    private int m_iFileVersion;
    private int m_iMainFileLength;
    private int m_iShapeFileType;
    private int m_iIndexFileLength;
    private double m_dMinX;
    private double m_dMaxX;
    private double m_dMinY;
    private double m_dMaxY;
    private double m_dMinZ;
    private double m_dMaxZ;
    private double m_dMinM;
    private double m_dMaxM;
    private bool m_bMeasureSpecified;
    private bool m_bMType;
    private bool m_bZType;
    private int m_iFileMode;
    private int m_iRecordNumber;
    private int m_iRecContentLength;
    private gtString m_pFileName;
    /// <summary>
    /// Native buffer owned by this object and freed by Close through Module.delete.
    /// </summary>
    private unsafe sbyte* m_pShapeBuff;
    private bool m_bMainFileOpen;
    private bool m_bIndexFileOpen;
    private int m_iNumberOfShapes;
    private bool m_bReadOnly;
    private int m_iReadBytes;

    public int GetShapeFileType()
    {
      if(m_err_num !=0)
        m_clear_err0();

      return m_iShapeFileType;
    }

    public void SetShapeFileType(int shapeType)
    {
      if(m_err_num !=0)
        m_clear_err0();

      m_iShapeFileType = shapeType;
    }

    public void GetBoundingBox(ref double Xmin, 
                               ref double Xmax, 
                               ref double Ymin,
                               ref double Ymax,
                               ref double Zmin,
                               ref double Zmax,
                               ref double Mmin,
                               ref double Mmax)
    {
      if(m_err_num !=0)
        m_clear_err0();

      Xmin = m_dMinX;
      Xmax = m_dMaxX;
      Ymin = m_dMinY;
      Ymax = m_dMaxY;
      Zmin = m_dMinZ;
      Zmax = m_dMaxZ;
      Mmin = m_dMinM;
      Mmax = m_dMaxM;
    }


    

    public unsafe void Open(sbyte* pFileName, int iMode)
    {
      // A null pointer is passed on as a null name, so the gtString overload decides how to handle
      // a missing name.
      gtString fileName = (pFileName != null) ? new gtString(pFileName) : null;

      this.Open(fileName, iMode);

      // The wrapper is destroyed only when ReleaseObject reports a count of zero, so a reference
      // kept by Open stays valid.
      if(fileName != null && fileName.ReleaseObject() == 0)
        fileName.__dtor();
    }

    
    public override unsafe void  Close()
    {
      if(m_err_num !=0)
        m_clear_err0();

      // Closing depends on the open flag, but releasing below does not, so file objects that were
      // never opened are still freed.
      if(m_bMainFileOpen && m_pMainFile !=null)
      {
        m_pMainFile.Close();
        m_bMainFileOpen = false;
      }

      if(m_bIndexFileOpen && m_pIndexFile !=null)
      {
        m_pIndexFile.Close();
        m_bIndexFileOpen = false;
      }

      if(m_pMainFile !=null)
      {
        if(m_pMainFile.ReleaseObject() == 0)
          m_pMainFile.__dtor();
        m_pMainFile = null;
      }

      if(m_pIndexFile !=null)
      {
        if(m_pIndexFile.ReleaseObject()== 0)
          m_pIndexFile.__dtor();
        m_pIndexFile = null;
      }


      if(m_pFileName !=null)
      {
        if(m_pFileName.ReleaseObject() == 0)
          m_pFileName.__dtor();
        m_pFileName = null;
      }

      // The pointer is set to null after deletion, so a second Close does not pass the freed
      // address again.
      Module.delete((void*)m_pShapeBuff);
      m_pShapeBuff = null;

      m_iMainFileLength = 0;
      m_iIndexFileLength = 0;
      m_iFileCode = 0;
      m_iFileVersion = 0;
      // After Close, the measure flag reads true while the Z and M type flags read false.
      m_bMeasureSpecified = true;
      m_bZType = false;
      m_bMType = false;
  
      m_dMaxM = 0.0;
      m_dMinM = 0.0;
      m_dMaxZ = 0.0;
      m_dMinZ = 0.0;
      m_dMaxY = 0.0;
	    m_dMinY = 0.0;
      m_dMaxX = 0.0;
      m_dMinX = 0.0;
     
      // With zero shapes, the next m_update_bounding_box replaces the box instead of merging into
      // it.
      m_iNumberOfShapes = 0;
    
    }//end  Close()


    public unsafe void Seek(int iOffset)
    {
      if(m_err_num !=0)
        m_clear_err0();

      // Without an open main file, Seek sets error 10010 and returns.
      if( m_pMainFile !=null && m_bMainFileOpen)
      {
        // In any mode other than 1, Seek does nothing and raises no error.
        if(m_iFileMode == 1)
        {
          if(m_bIndexFileOpen)
            this.m_offset_from_index_file(iOffset);
          else
            this.m_offset_from_main_file(iOffset);
        }
      }
      else
      {
        m_set_err(10010, Module.ERRMSG_FILE_ERROR);
        return;
      }
    }

    public void SetReadOnly([MarshalAs(UnmanagedType.U1)] bool v)
    {
      if(m_err_num !=0)
        m_clear_err0();

      m_bReadOnly = v;
    } 

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetReadOnly()
    {
      if(m_err_num !=0)
        m_clear_err0();

      return (this.m_bReadOnly);
    }

    
    

    private void m_update_bounding_box(gtShape pShape)
    {
      double xmin = 0, xmax = 0, ymin = 0, ymax = 0, zmin = 0, zmax= 0, mmin = 0, mmax= 0;

      pShape.GetBoundingBox(ref xmin, ref xmax, ref ymin, ref ymax, ref zmin, ref zmax, ref mmin, ref mmax);

      // The first shape's box is copied whole, because merging with the zeroed defaults would be
      // wrong: a shape with X from 5 to 9 would give a minimum of 0.
      if(m_iNumberOfShapes == 0)
      {
         this.m_set_boundingbox(xmin, xmax, ymin, ymax, zmin, zmax, mmin, mmax);
         return;
      }

      // Each bound only widens; for example, a stored X range of 0..10 merged with a shape's -2..4
      // becomes -2..10.
      m_dMinX = (xmin < m_dMinX) ? xmin: 
            m_dMinX;

      m_dMaxX = (xmax > m_dMaxX) ? xmax: 
            m_dMaxX;

      m_dMinY = (ymin < m_dMinY) ? ymin: 
            m_dMinY;

      m_dMaxY = (ymax > m_dMaxY) ? ymax:
           m_dMaxY;

      m_dMinZ = (zmin < m_dMinZ) ? zmin:
           m_dMinZ;

      m_dMaxZ = (zmax > m_dMaxZ) ? zmax:
           m_dMaxZ;

      m_dMinM = (mmin < m_dMinM) ? mmin:
           m_dMinM;

      m_dMaxM = (mmax > m_dMaxM) ? mmax:
           m_dMaxM;
      return;
    }//end m_update_bounding_box(gtShape *pShape)

    private void m_set_boundingbox(double Xmin, double Xmax, 
      double Ymin, double Ymax, double Zmin, double Zmax,
                  double Mmin, double Mmax)
    {
      if(m_err_num !=0)
        m_clear_err0();

      // The values are stored exactly as given, with no check that each minimum is at most its
      // maximum.
      m_dMinX = Xmin;
      m_dMaxX = Xmax;
      m_dMinY = Ymin;
      m_dMaxY = Ymax;
      m_dMinZ = Zmin;
      m_dMaxZ = Zmax;
      m_dMinM = Mmin;
      m_dMaxM = Mmax;
    }
  }
}
