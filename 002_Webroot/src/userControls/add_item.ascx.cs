// quick-add of an item, in its base unit, from the item column of the bill
public class userControls_add_item : userControls_add_account
{
    protected override string insert_sql
    {
        get { return "insert into items(name,item_type_id,unit_id,comp_id,o_br_id) values('{0}',{1},0,{2},(select min(id) from branches where comp_id={2}))"; }
    }
}
