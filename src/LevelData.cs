/*
 * Plain data record for one level; bgm and backgroundName keep their defaults unless set.
 */
using System.Collections.Generic;

public class LevelData
{
    public int id;
    public string name;

    public List<int> scoreTarget;
    public int objConfig;
    public List<int> targetNumber;
    public string boardName;
    public string bgm = "GAMEPLAY";
    public string backgroundName = "Background1";
}
