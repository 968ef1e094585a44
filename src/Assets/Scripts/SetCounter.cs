/*
 * Counts lands as consecutive land_N translation keys from land_0, stopping at the first gap;
 * land_0 to land_4 gives 5.
 */
using UnityEngine;

public class SetCounter {

    public SetCounter()
    {
    }

    public static int getSetCount()
    {
        int idx = 0;

        while( true ) {
            if( Translations.HasTranslationFor( "land_" + idx ) ) {
                idx++;
            } else {
                return idx;
            }
        }
    }

}
