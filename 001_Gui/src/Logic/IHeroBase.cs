namespace Logic
{
  /**
   * Gets knowledge about character attributes.
   */
  public interface IHeroBase
  {
    int getStrength();
    
    int getDexterity();
    
    int getVitality();
    
    int getTalent();
  }
}
