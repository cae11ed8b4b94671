/*
 * Callback signature that receives a list of ImageData items as a fetch result.
 */
using System.Collections.Generic;
using Android.Graphics;
using AlteRix;

namespace SYDALIX.Controller.Audit
{
    public delegate void MediaDataFetchCompletion(List<ImageData> dataArray);
}
