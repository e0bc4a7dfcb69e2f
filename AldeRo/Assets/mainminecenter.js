// "我的" 中心各页共用: App 交给这些页面的内容
function downloadroof(value) { cuiShow('downloadroof', value); }
function showAvatarMsg(value) { cuiShow('showAvatarMsg', value); }
function showDelEndAMsg(value) { cuiShow('showDelEndAMsg', value); }
function showDelEndBMsg(value) { cuiShow('showDelEndBMsg', value); }
function showHiddenBigImg(value) { cuiShow('showHiddenBigImg', value); }
function showMainMineCallPhoneMsg(value) { cuiShow('showMainMineCallPhoneMsg', value); }
function showMainMineCheckUpdateMsg(value) { cuiShow('showMainMineCheckUpdateMsg', value); }
function showMainMineNickNameMsg(value) { cuiShow('showMainMineNickNameMsg', value); }
function showMainMinePublishedAMsg(value) { cuiShow('showMainMinePublishedAMsg', value); }
function showMainMinePublishedBMsg(value) { cuiShow('showMainMinePublishedBMsg', value); }
function showMainMineShareMsg(value) { cuiShow('showMainMineShareMsg', value); }
function showRefEndAMsg(value) { cuiShow('showRefEndAMsg', value); }
function showSubordinateMsg(value) { cuiShow('showSubordinateMsg', value); }
function yanzhengmaroof(value) { cuiShow('yanzhengmaroof', value); }
