/*
 * Holds two intervals of one day in milliseconds: 86,400,000.
 */
using UnityEngine;

public class Config
{
    public static long TIME_TO_GET_UPDATE_LANGUAGE = 1000 * 60 * 60 * 24;

    public static long TIME_TO_SHOW_CHART_BOOST = 1000 * 60 * 60 * 24;
}
