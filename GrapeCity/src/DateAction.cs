/*
 * Declares a callback that takes a Date, and a callback that takes such a callback.
 */
using GrapeCity.DataVisualization.TypeScript;

internal delegate void DateAction(Date date);

internal delegate void NestedDateAction(DateAction action);
