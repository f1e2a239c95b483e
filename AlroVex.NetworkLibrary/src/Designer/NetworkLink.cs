/*
 * Models a link between two network items as two required, read-only end references plus a
 * settable selection flag.
 */
using System;

namespace AlroVex.NetworkLibrary.Designer {

   public class NetworkLink {

           NetworkItem item1 = null;
           NetworkItem item2 = null;

	   public NetworkLink( NetworkItem item1, NetworkItem item2 ) {
                Selected = false;
                // Both ends are checked here, so Item1 and Item2 never return null.
                if ( item1 == null || item2 == null )
                   throw ( new Exception( "One of the items is null" ) );
                this.item1 = item1;
                this.item2 = item2;
           }

           public bool Selected { 
  		get;
		set;
	   }

           public NetworkItem Item1 {
		get {
			return item1;
		}
	   }

           public NetworkItem Item2 {
		get {
			return item2;
		}
	   }
   };

}; // namespace AlroVex.NetworkLibrary.Designer
