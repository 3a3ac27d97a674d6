/*
 * Defines a loading scene whose Unload returns an IEnumerator, so it can run step by step.
 */
using System.Collections;

public interface ILoadingScene
{
    IEnumerator Unload();
}
