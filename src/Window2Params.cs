/*
 * Options passed when opening a window; closeFunc runs in FinaliseDestroy.
 */
using System;

public class Window2Params
{
    public Action closeFunc;
}
